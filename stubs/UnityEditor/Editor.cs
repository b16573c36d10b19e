// Stand-in for the Unity editor (UnityEditor): the window base class and the menu attribute.
using System;

namespace UnityEditor
{
    /// <summary>Marks a static method as a menu entry; the host may call it by reflection.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public MenuItem(string itemName) { }
    }

    public class EditorWindow : UnityEngine.Object
    {
    }
}
