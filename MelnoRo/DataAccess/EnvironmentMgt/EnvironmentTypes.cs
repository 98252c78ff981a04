/*
 * Lists environment choices; Production, as the zero member, is the default value.
 */
namespace MelnoRo.DataAccess.EnvironmentMgt
{
    public enum EnvironmentTypes { Production, Development, Local }
}
