//------------------------------------------------------------------------------
// Classe de ressources fortement typée pour Properties/Resources.resx (textes de la fenêtre
// principale et image FolderOpen).
//------------------------------------------------------------------------------

namespace LEDDA.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LEDDA.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ASReportLeddaA {
            get {
                return ResourceManager.GetString("ASReportLeddaA", resourceCulture);
            }
        }

        internal static string ASReportLeddaB {
            get {
                return ResourceManager.GetString("ASReportLeddaB", resourceCulture);
            }
        }

        internal static string ASErrTxtFEProcessA {
            get {
                return ResourceManager.GetString("ASErrTxtFEProcessA", resourceCulture);
            }
        }

        internal static string ASErrTxtRefProcessA {
            get {
                return ResourceManager.GetString("ASErrTxtRefProcessA", resourceCulture);
            }
        }

        internal static string ASErrTxtFEProcessB {
            get {
                return ResourceManager.GetString("ASErrTxtFEProcessB", resourceCulture);
            }
        }

        internal static string ASErrTxtRepProcessB {
            get {
                return ResourceManager.GetString("ASErrTxtRepProcessB", resourceCulture);
            }
        }

        internal static string ASErrDirNotFoundA {
            get {
                return ResourceManager.GetString("ASErrDirNotFoundA", resourceCulture);
            }
        }

        internal static string ASErrFileNotFoundA {
            get {
                return ResourceManager.GetString("ASErrFileNotFoundA", resourceCulture);
            }
        }

        internal static string ASErrDirProgramFiles {
            get {
                return ResourceManager.GetString("ASErrDirProgramFiles", resourceCulture);
            }
        }

        internal static string ASMessageProcessDone {
            get {
                return ResourceManager.GetString("ASMessageProcessDone", resourceCulture);
            }
        }

        internal static string ASMessageExtractionDoneB {
            get {
                return ResourceManager.GetString("ASMessageExtractionDoneB", resourceCulture);
            }
        }

        internal static string ASWarnOutilLeddaMatch {
            get {
                return ResourceManager.GetString("ASWarnOutilLeddaMatch", resourceCulture);
            }
        }

        internal static string ASWarnOutilLeddaMismatch {
            get {
                return ResourceManager.GetString("ASWarnOutilLeddaMismatch", resourceCulture);
            }
        }

        internal static string ASERRMSG_37 {
            get {
                return ResourceManager.GetString("ASERRMSG_37", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap FolderOpen {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("FolderOpen", resourceCulture)));
            }
        }
    }
}
