/*
 * Enumerates four HTTP request verbs; GET, the first member, is the default.
 */
using Newtonsoft.Json;
using MelnoRo.SessionManagement;
using MelnoRo.DataAccess.EnvironmentMgt;

namespace MelnoRo.DataAccess
{
    public enum MethodTypes
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
