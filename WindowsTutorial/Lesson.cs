namespace WindowsTutorial
{
    /// <summary>
    /// A single lesson entry of the lesson list.
    /// </summary>
    class Lesson
    {
        public int Id { get; set; }

        public int TopicId { get; set; }

        /// <summary>
        /// The friendly name of the lesson's topic.
        /// </summary>
        public string Topic
        {
            // Resolved on each read through LessonsDB, so it needs the topic list to be loaded
            // already.
            get { return LessonsDB.GetTopicName(TopicId); }
        }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Keywords { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Path and IsMediaFound are not set by LessonsDB.GetLessons.
        /// </summary>
        public string Path { get; set; }

        public override string ToString()
        {
            return string.Format("Lesson {0} - {1}", Number, Name);
        }

        /// <summary>
        /// Whether the lesson's media was found.
        /// </summary>
        public bool IsMediaFound { get; set; }
    }
}
