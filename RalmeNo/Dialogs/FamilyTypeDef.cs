/*
 * Describes one family type by its name, an optional parent type and the elements of that type;
 * ToString returns the name for display.
 */
using System.Collections.Generic;
using MelnoRo;
using Autodesk.Revit.DB;

namespace RalmeNo.Dialogs
{
    public class FamilyTypeDef
    {
        public string TypeName { get; set; }

        public FamilyTypeDef ParentTypeDef { get; set; }

        public List<Element> ElementsInType { get; set; }

        public override string ToString()
        {
            return TypeName;
        }


    }
}
