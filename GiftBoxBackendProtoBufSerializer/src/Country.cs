/*
 * Defines a protobuf-net message holding include and exclude string lists plus a format version,
 * which the constructor sets to 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace GiftBox.Backend.ProtoBufSerializer
{
    [ProtoContract]
    public class country
    {
        public country()
        {
            // Both lists start empty rather than null, so callers can add entries directly.
            this.include = new List<string>();
            this.exclude = new List<string>();

            // INCREMENT after serialization format change
            myFormatVer = 2;
        }

        /// <summary>
        /// Tag numbers identify members in serialized data, so keep them unchanged.
        /// </summary>
        [ProtoMember(1)]
        public List<string> include { get; set; }

        [ProtoMember(2)]
        public List<string> exclude { get; set; }

        // INCREMENT after serialization format change
        [ProtoMember(3)]
        public int myFormatVer { get; set; }


    }
}
