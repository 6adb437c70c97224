using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Utility;

namespace WindowsTutorial
{
    /// <summary>
    /// Persists lessons using a list file.
    /// </summary>
    class LessonsDB
    {
        /// <summary>
        /// Lazy loaded ordered list of topic names
        /// </summary>
        static string[] _topics;

        /// <summary>
        /// Loads the lesson list from the file.
        /// </summary>
        /// <returns>The lesson list</returns>
        public static List<Lesson> GetLessons()
        {
            //Load the topics
            _topics = Properties.Resources.LessonTopics.Split(',');

            // Whatever extension is configured, the file read is the .txt file with the same name.
            string path = Config.App.LessonDBFile;
            path = Path.ChangeExtension(path, "txt");

            string[] dataLines = File.ReadAllLines(path);
            List<Lesson> lessons = new List<Lesson>(dataLines.Length);

            // Ids are given only to data lines, counting from 1, so they stay dense even with
            // comment and blank lines in the file.
            int id = 1;

            foreach (string c in dataLines)
            {
                //Skip comments and blank lines
                if (c.StartsWith("#") | c.Length == 0) continue;

                //Each data element is separated by a tab
                string[] dataItems = c.Split('\t');

                try
                {
                    Lesson l = new Lesson();
                    l.Id = id++;

                    //Extract each data item
                    int i = 0;
                    l.Number = dataItems[i++];
                    l.Name = dataItems[i++];
                    // Keywords is optional; a line with only the number and name gives an empty
                    // string.
                    l.Keywords = dataItems.Try(i++, string.Empty);
                    // The topic is the number before the first dot, so "3.2" gives topic 3; a
                    // number without a dot is read whole.
                    l.TopicId = int.Parse(l.Number.Segment(0, ".", StringSegmentOptions.ContinueIfEndNotFound, System.StringComparison.CurrentCulture)); //It is expected that the first part of the lesson number is the same as the topic number
                    l.Description = string.Empty;

                    //Add the new lesson
                    lessons.Add(l);
                }
                catch (Exception ex)
                {
                    // The reported line is the file's, comment and blank lines counted; an earlier
                    // line with the same text would have failed first, so the first match is this one.
                    throw new FormatException("The lessons file has an error at line " + (Array.IndexOf(dataLines, c) + 1) + ".\r\nLine: " + c + "\r\nDetails: " + ex.Message, ex);
                }
            }

            return lessons;
        }

        /// <summary>
        /// A friendly name for the specified topic.
        /// </summary>
        internal static string GetTopicName(int topicId)
        {
            // Works only after GetLessons has loaded _topics; the topic id is used as an index
            // into the comma-separated resource list.
            return _topics[topicId];
        }

        /// <summary>
        /// The numeric ID for the specified topic.
        /// </summary>
        internal static int GetTopicId(string topicName)
        {
            // Case-insensitive match; the lookup method is used the way IndexOf usually is,
            // returning the matching index.
            return _topics.IndexOf(tn => string.Equals(topicName, tn, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
