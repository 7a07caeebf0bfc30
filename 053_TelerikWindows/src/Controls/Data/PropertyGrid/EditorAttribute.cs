/*
 * Attribute holding an editor type, plus an optional target property name and an optional
 * EditorStyle. Its constructors chain so the editor type is always stored first.
 */
using System;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class EditorAttribute : Attribute
    {
        private readonly Type editorType;
        /// <summary>
        /// Stays null unless a constructor taking a target property is used.
        /// </summary>
        private readonly string targetProperty;
        /// <summary>
        /// Holds default(EditorStyle) when no style argument is given.
        /// </summary>
        private readonly EditorStyle editorStyle;

        public EditorAttribute(Type editorType)
        {
            this.editorType = editorType;
        }

        public EditorAttribute(Type editorType, string targetProperty)
            : this(editorType)
        {
            this.targetProperty = targetProperty;
        }

        public EditorAttribute(Type editorType, EditorStyle editorStyle)
            : this(editorType)
        {
            this.editorStyle = editorStyle;
        }

        /// <summary>
        /// Chains through the two-argument constructor, so the type and target are set before the
        /// style.
        /// </summary>
        public EditorAttribute(Type editorType, string targetProperty, EditorStyle editorStyle)
            : this(editorType, targetProperty)
        {
            this.editorStyle = editorStyle;
        }

        public Type EditorType
        {
            get
            {
                return editorType;
            }
        }

        public string TargetProperty
        {
            get
            {
                return targetProperty;
            }
        }

        public EditorStyle EditorStyle
        {
            get { return editorStyle; }
        }
    }
}
