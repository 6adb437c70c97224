/*
 * Attribute that marks a method with two flags, Immediate and AcceptsObjects. It allows at most
 * one per method, is not inherited, and leaves both flags false unless a constructor sets them.
 */
using System;


namespace WindowsTutorial
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	internal sealed class TutorialMethodAttribute : Attribute
	{
		public TutorialMethodAttribute() { }
		public TutorialMethodAttribute(bool immediate) { this.Immediate = immediate; }
		public TutorialMethodAttribute(bool immediate, bool acceptsObjects)
		{ this.Immediate = immediate; this.AcceptsObjects = acceptsObjects; }

		public bool Immediate { get; set; }
		public bool AcceptsObjects { get; set; }
	}
}
