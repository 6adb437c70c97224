namespace WindowsTutorial
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Serializable so the exception can cross application domain boundaries; the constructor below
    /// is needed for that.
    /// </summary>
    [Serializable]
    public class ScriptException : Exception
    {
        public ScriptException() { }

        public ScriptException(string message) : base(message) { }

        public ScriptException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// These two fields are not carried by the serialization constructor, so they reset to 0
        /// and false after deserializing.
        /// </summary>
        int _lineref;
        bool _async;

        ///<summary>
        /// Gets or sets the line number causing the exception
        /// Use when catching exceptions thrown in another thread,
        /// which should not modify the CurrentLine number.
        ///</summary>
        public int InternalLineRef
        {
            get { return _lineref; }
            set { _lineref = value; }
        }

        ///<summary>
        ///Indicates this exception was thrown in another thread
        ///</summary>
        public bool Async
        {
            get { return _async; }
            set { _async = value; }
        }

        /// <summary>
        /// Used by the serializer to rebuild the exception.
        /// </summary>
        protected ScriptException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
