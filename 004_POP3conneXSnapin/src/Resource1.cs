namespace POP3.conneX.Snapin
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class Resource1
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resource1()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("POP3.conneX.Snapin.Resource1", typeof(Resource1).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap app_error
        {
            get
            {
                object @object = ResourceManager.GetObject("app_error", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap app_ok
        {
            get
            {
                object @object = ResourceManager.GetObject("app_ok", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap app_wait
        {
            get
            {
                object @object = ResourceManager.GetObject("app_wait", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap app_warning
        {
            get
            {
                object @object = ResourceManager.GetObject("app_warning", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap ConnectStatus
        {
            get
            {
                object @object = ResourceManager.GetObject("ConnectStatus", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap error
        {
            get
            {
                object @object = ResourceManager.GetObject("error", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Export
        {
            get
            {
                object @object = ResourceManager.GetObject("Export", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap hours
        {
            get
            {
                object @object = ResourceManager.GetObject("hours", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Immagine2
        {
            get
            {
                object @object = ResourceManager.GetObject("Immagine2", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap info
        {
            get
            {
                object @object = ResourceManager.GetObject("info", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Info_Logger
        {
            get
            {
                object @object = ResourceManager.GetObject("Info_Logger", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap info1
        {
            get
            {
                object @object = ResourceManager.GetObject("info1", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Logger
        {
            get
            {
                object @object = ResourceManager.GetObject("Logger", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Logger_Large
        {
            get
            {
                object @object = ResourceManager.GetObject("Logger_Large", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap LogoVELTADOR
        {
            get
            {
                object @object = ResourceManager.GetObject("LogoVELTADOR", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap logoVELTADOR_S
        {
            get
            {
                object @object = ResourceManager.GetObject("logoVELTADOR_S", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap logoP3C
        {
            get
            {
                object @object = ResourceManager.GetObject("logoP3C", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap LogoPROD
        {
            get
            {
                object @object = ResourceManager.GetObject("LogoPROD", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap maintenance
        {
            get
            {
                object @object = ResourceManager.GetObject("maintenance", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_delete
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_delete", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_download_now
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_download_now", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_enable
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_enable", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_help
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_help", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_new_user
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_new_user", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_property
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_property", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_refresh
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_refresh", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_start
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_start", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_stop
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_stop", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Node_unable
        {
            get
            {
                object @object = ResourceManager.GetObject("Node_unable", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Option
        {
            get
            {
                object @object = ResourceManager.GetObject("Option", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Option__Large
        {
            get
            {
                object @object = ResourceManager.GetObject("Option__Large", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Option_Error
        {
            get
            {
                object @object = ResourceManager.GetObject("Option_Error", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Option_Error_Large
        {
            get
            {
                object @object = ResourceManager.GetObject("Option_Error_Large", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap SmallImage
        {
            get
            {
                object @object = ResourceManager.GetObject("SmallImage", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap start
        {
            get
            {
                object @object = ResourceManager.GetObject("start", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap stop
        {
            get
            {
                object @object = ResourceManager.GetObject("stop", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap User
        {
            get
            {
                object @object = ResourceManager.GetObject("User", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap User_Large
        {
            get
            {
                object @object = ResourceManager.GetObject("User_Large", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap User_UNABLE
        {
            get
            {
                object @object = ResourceManager.GetObject("User_UNABLE", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap UsrPropICO
        {
            get
            {
                object @object = ResourceManager.GetObject("UsrPropICO", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap Wizard
        {
            get
            {
                object @object = ResourceManager.GetObject("Wizard", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap WizGray
        {
            get
            {
                object @object = ResourceManager.GetObject("WizGray", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap WizGreen
        {
            get
            {
                object @object = ResourceManager.GetObject("WizGreen", resourceCulture);
                return (Bitmap) @object;
            }
        }

        internal static Bitmap WizOrange
        {
            get
            {
                object @object = ResourceManager.GetObject("WizOrange", resourceCulture);
                return (Bitmap) @object;
            }
        }
    }
}
