/*
 * Declares internal enumerations for roles, application types, taxonomies and source systems,
 * shared by the data transfer objects.
 */
namespace MelnoRo.DataAccess.DataTransferObjects
{
    enum RoleEnum
    {
        NONE,
        GUEST,
        ADMIN,
        PLUGIN,
        PARTNER
    }

    enum ApplicationTypeEnum
    {
        UNKNOWN,
        REVIT,
        AUTOCAD,
        SKETCHUP
    }

    enum TaxonomyEnum
    {
        /// <summary>
        /// Numbering starts at one, so a default zero value matches no named taxonomy.
        /// </summary>
        MASTERFORMAT = 1,
        UNIFORMAT = 2,
        OMNICLASS = 3,
        REVIT = 4,
        PROJECT = 5,
        PROJECT_ITEM = 6,
        MANUFACTURER = 7,
        PRODUCT = 8,
        MATERIAL = 9,
        CSI95 = 10,
        CSI04 = 11
    }
    enum SystemEnum
    {
        BELSADEX = 1,
        SWEETS = 2,
        DODGE = 3,
        REVIT = 4,
        AUTOCAD = 5,
        SKETCHUP = 6
    }
}
