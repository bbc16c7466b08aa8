namespace BTUpdater_Gateway.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BTUpdater_Gateway.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap BT_700Q {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BT_700Q", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap BT500D {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BT500D", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap NOUSB {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("NOUSB", resourceCulture)));
            }
        }
    }
}
