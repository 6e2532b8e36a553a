/*
 * Keeps one XmlSerializer per type full name in a static Hashtable and builds it on first request;
 * the lock makes lookup and insert one step across threads.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using UnityEngine;

namespace XmlUtil
{
    internal class SerializerCache
    {
        #region Implementation

        private static Hashtable hash = new Hashtable();

        public static XmlSerializer GetSerializer(Type type)
        {
            XmlSerializer serializer = null;
            lock (hash)
            {
                // The Hashtable indexer returns null for a missing key, so a missing entry leads
                // to creating one.
                serializer = hash[type.FullName] as XmlSerializer;
                if (serializer == null)
                {
                    serializer = new XmlSerializer(type);
                    hash[type.FullName] = serializer;
                }
            }

            return serializer;
        }

        #endregion
    }
}
