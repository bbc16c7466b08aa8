namespace LorvaTec.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorvaTec.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap DNDDISK04 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("DNDDISK04", resourceCulture)));
            }
        }

        internal static byte[] incoming_150 {
            get {
                return ((byte[])(ResourceManager.GetObject("incoming_150", resourceCulture)));
            }
        }

        internal static byte[] chat_125 {
            get {
                return ((byte[])(ResourceManager.GetObject("chat_125", resourceCulture)));
            }
        }

        internal static byte[] hcphone_01 {
            get {
                return ((byte[])(ResourceManager.GetObject("hcphone_01", resourceCulture)));
            }
        }
    }
}
