/*
 * Keeps one CookieContainer for the whole application. It is loaded from a binary file in the
 * local application data folder when the manager is constructed, and written back by Save. If the
 * file is missing, cannot be read or holds a disallowed type, the manager starts with an empty
 * container and deletes the file. On reading, a SerializationBinder limits the types the
 * deserializer may create.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    [Export(typeof(ICookieManager))]
    internal class CookieManager : ICookieManager
    {
        private const string CookieFileName = "IceCookie.bin";

        private readonly string cookieFilePath;
        private readonly CookieContainer cookies;

        public CookieContainer Cookies
        {
            get
            {
                return this.cookies;
            }
        }

        public CookieManager()
        {
            // The full path to the cookie file is fixed once per instance and used for both
            // reading and writing.
            this.cookieFilePath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, CookieFileName);
            this.cookies = this.LoadCookies();
        }

        public void Save()
        {
            this.WriteCookiesToDisk();
        }

        public void WriteCookiesToDisk()
        {
            var folder = Path.GetDirectoryName(this.cookieFilePath);

            // Creates the folder first, because File.Create fails when the target directory does
            // not exist.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // File.Create replaces any existing file, so each save writes the container as a
            // complete new file.
            using (FileStream fs = File.Create(this.cookieFilePath))
            {
                try
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(fs, this.Cookies);
                }
                catch (Exception ex)
                {
                    // The new IOException keeps only the type name of the original exception in
                    // its message and does not carry the original as its inner exception.
                    throw new IOException(string.Format("Problem writing cookies to disk: {0}", ex.GetType()));
                }
            }
        }

        private CookieContainer LoadCookies()
        {
            CookieContainer cachedCookieContainer;
            if (this.TryGetCookieCache(out cachedCookieContainer))
            {
                return cachedCookieContainer;
            }

            return new CookieContainer();
        }

        /// <summary>
        /// Retrieves cookie cache from disk - writes it output parameter
        /// </summary>
        private bool TryGetCookieCache(out CookieContainer cookies)
        {
            cookies = null;

            // get cookies from disk if file exists
            if (File.Exists(this.cookieFilePath))
            {
                try
                {
                    using (FileStream fs = File.Open(this.cookieFilePath, FileMode.Open))
                    {
                        // The binder limits which types deserialization may create. Any other type
                        // makes the load throw, which the catch below handles.
                        var formatter = new BinaryFormatter { Binder = new CookieSerializationBinder() };
                        cookies = (CookieContainer)formatter.Deserialize(fs);
                    }
                }
                catch (Exception)
                {
                    // Deleting the file means the next start begins with an empty container, and
                    // the next Save writes a fresh file.
                    File.Delete(this.cookieFilePath);
                    return false;
                }

                return true;
            }

            return false;
        }

        private sealed class CookieSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError set to false, Type.GetType returns null for a type it cannot
                // find, and that case is then rejected below.
                var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException(string.Format("Type {0} is not allowed in the cookie cache.", typeName));
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Array types are reduced to their element type, so Cookie[][] is checked as
                // Cookie.
                while (type.IsArray)
                {
                    type = type.GetElementType();
                }

                if (type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(Version) || type == typeof(Uri))
                {
                    return true;
                }

                // Allows types in the System.Net namespace of the assembly that defines Cookie,
                // such as CookieContainer and Cookie.
                if (type.Assembly == typeof(Cookie).Assembly && type.Namespace == "System.Net")
                {
                    return true;
                }

                // The namespace must match exactly, so System.Collections types from the core
                // library such as Hashtable or ArrayList pass. A type in
                // System.Collections.Generic does not match and is rejected.
                return type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections";
            }
        }
    }
}
