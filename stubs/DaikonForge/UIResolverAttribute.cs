// Stand-in for the Daikon Forge GUI library's UI assistant add-on (dfTools): the UIResolver
// attribute that marks a field to be filled with the named component type. It only records the type.
using System;

namespace dfTools._UIAssistant
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class UIResolverAttribute : Attribute
    {
        public UIResolverAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
