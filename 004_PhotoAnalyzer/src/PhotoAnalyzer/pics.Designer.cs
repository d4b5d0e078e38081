namespace PhotoAnalyzer
{
    /// <summary>
    /// Strongly typed access to the images in pics.resx.
    /// </summary>
    internal class pics
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal pics()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("PhotoAnalyzer.pics", typeof(pics).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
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

        internal static global::System.Drawing.Bitmap new_prj
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("new_prj", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap open
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("open", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap save
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("save", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap undo
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("undo", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap redo
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("redo", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap cut
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("cut", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap copy
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("copy", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap paste
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("paste", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap delete
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("delete", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap connection_line
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("connection_line", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap scale_to_fit
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("scale_to_fit", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap zoom_x100
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zoom_x100", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap zoom_in
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zoom_in", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap zoom_out
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zoom_out", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap grid
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("grid", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap snap_to_grid
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("snap_to_grid", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap arrange_blocks_on_grid
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("arrange_blocks_on_grid", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap settings
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("settings", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap download
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("download", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap upload
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("upload", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap remove
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("remove", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap compile
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("compile", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap header_background
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("header_background", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap pin
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("pin", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap unpin
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("unpin", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap close
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("close", resourceCulture)));
            }
        }
    }
}
