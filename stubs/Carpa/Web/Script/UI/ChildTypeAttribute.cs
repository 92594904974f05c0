// Stand-in for Carpa's ChildTypeAttribute: only the members this project calls.
using System;

namespace Carpa.Web.Script.UI
{
    /// <summary>
    /// Declares the controls the marked control may be placed in, and its tag name there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChildTypeAttribute : Attribute
    {
        public ChildTypeAttribute(Type[] parentTypes)
        {
            ParentTypes = parentTypes;
        }

        public Type[] ParentTypes { get; private set; }

        public string TypeName { get; set; }
    }
}
