/*
 * Data contracts for serialization that pair a list of external file-and-path entries with a
 * single renderfiles string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MaxCloud.model.SendToClient
{
    [DataContract]
    class ExternalFiles
    {
        [DataMember]
        public string file { get; set; }
        [DataMember]
        public string path { get; set; }
    }
    [DataContract]
    class CommitPath
    {
        [DataMember]
        public List<ExternalFiles> externalfiles { get; set; }
        /// <summary>
        /// This member is one plain string, not a list of entries.
        /// </summary>
        [DataMember]
        
        public string renderfiles { get; set; }
    }

}
