/*
 * Declares two empty attribute types that carry no data beyond their presence.
 */
namespace WindowsTutorial
{
    using System;

    public class UserEditableAttribute : Attribute
    {
    }

    public class AdminEditableAttribute : Attribute
    {
    }

}
