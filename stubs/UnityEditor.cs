// Stand-in for Unity's editor (UnityEditor): not Unity itself, only the members that the editor
// script and the example host call. The inspector draws to the console.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public class Editor : ScriptableObject
    {
        public UnityEngine.Object target;

        protected virtual void OnHeaderGUI() { }
        public virtual void OnInspectorGUI() { }
        public void DrawHeader() => OnHeaderGUI();

        // Editors are looked for beside the target's class, where this build compiles them.
        public static Editor CreateEditor(UnityEngine.Object targetObject)
        {
            Type type = targetObject.GetType().Assembly.GetTypes().First(t =>
                t.GetCustomAttributes(typeof(CustomEditor), false).Any(a => ((CustomEditor)a).inspectedType == targetObject.GetType()));
            Editor editor = (Editor)Activator.CreateInstance(type);
            editor.target = targetObject;
            return editor;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditor : Attribute
    {
        internal readonly Type inspectedType;
        public CustomEditor(Type inspectedType) => this.inspectedType = inspectedType;
    }

    public class InitializeOnLoadAttribute : Attribute { }

    public enum MessageType { None, Info, Warning, Error }

    public static class EditorGUILayout
    {
        public static void HelpBox(string message, MessageType type) => Console.WriteLine($"[help box {type}] {message}");
        public static void LabelField(string label) => Console.WriteLine("[label] " + label);
    }

    public static class EditorUtility
    {
        public static void SetDirty(UnityEngine.Object target) => Console.WriteLine("[dirty] " + target.name);
    }
}
