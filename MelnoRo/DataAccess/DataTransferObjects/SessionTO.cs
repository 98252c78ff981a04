using System;

namespace MelnoRo.DataAccess.DataTransferObjects
{
    /// <summary>
    /// A session as the service returns it after a login, a validation or a registration; in
    /// post data, the platform and application the project is sent from.
    /// </summary>
    public class SessionTO : TransferObjectBase
    {
        public String Identifier { get; set; }
        /// <summary>
        /// The catalog site address for this user, which replaces the default host in page URLs.
        /// </summary>
        public String Defaulturl { get; set; }
        public AccountTO Account { get; set; }
        public String Platform { get; set; }
        public ApplicationTO Application { get; set; }
    }
}
