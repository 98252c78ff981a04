using System;
using System.Net;
using System.Runtime.Serialization;

namespace MelnoRo.DataAccess.DataTransferObjects
{
    /// <summary>
    /// Base of every object the REST client reads or sends. StatusCode and Successful describe the
    /// call that produced the object; RESTClient sets them and they are never sent.
    /// </summary>
    public class TransferObjectBase
    {
        public TransferObjectBase()
        { }

        [IgnoreDataMember]
        public HttpStatusCode StatusCode { get; set; }

        [IgnoreDataMember]
        public Boolean Successful { get; set; }
    }
}
