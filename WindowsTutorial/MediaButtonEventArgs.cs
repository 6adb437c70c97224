using System;

namespace WindowsTutorial
{
    /// <summary>
    /// Event data for a media button, carrying the lesson action it requests.
    /// </summary>
    public class MediaButtonEventArgs : EventArgs
    {
        /// <summary>
        /// The action requested by the media button.
        /// </summary>
        public LessonAction Action { get; set; }
    }
}
