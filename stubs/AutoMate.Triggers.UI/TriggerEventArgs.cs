// Stand-in for the host's trigger-editor library: the attribute by which the host finds an editor,
// and the arguments of the editor's events.
using System;

namespace AutoMate.Triggers.UI
{
    /// <summary>
    /// Names the trigger that an editor edits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TriggerEditorAttribute : Attribute
    {
        public Type TriggerType { get; }

        public TriggerEditorAttribute(Type triggerType)
        {
            TriggerType = triggerType;
        }
    }

    public class TriggerChangedEventArgs : EventArgs
    {
        public object Binder { get; }

        public TriggerChangedEventArgs(object binder)
        {
            Binder = binder;
        }
    }

    public class TriggerChangingEventArgs : EventArgs
    {
        public object Binder { get; }

        public TriggerChangingEventArgs(object binder)
        {
            Binder = binder;
        }
    }

    public class TriggerValidatingEventArgs : EventArgs
    {
        public bool IsValid { get; set; }
    }
}
