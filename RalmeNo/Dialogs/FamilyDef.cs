/*
 * Groups a family's name with its type definitions; ToString returns the name, so lists display
 * it.
 */
using System.Collections.Generic;

namespace RalmeNo.Dialogs
{
    public class FamilyDef
    {
        public string FamilyName { get; set; }
        public List<FamilyTypeDef> Types { get; set; }
        public override string ToString()
        {
            return FamilyName;
        }
    }
}
