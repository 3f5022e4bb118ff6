/*
 * Loads two XAML resource dictionaries from this assembly into one merged dictionary when the type
 * is first used, and hands out named styles from it. Each property looks up its style by key on
 * first access and keeps it in a static field, so later reads reuse the same Style object. A
 * lookup that finds nothing stores null, so it is tried again on the next read. GetStyle searches
 * the merged dictionaries in the order they were added.
 */
using System;
using System.Windows;

namespace TALRORO.ControlLibrary.Themes
{
    class StyleResource
    {
        static ResourceDictionary _resdict;
        static Style imageCenterStyle;
        static Style imageCenterNoneStyle;
        static Style imageCenterUniformToFillStyle;
        static Style imageCenterFillStyle;
        static Style textCenterStyle;
        static Style textBoxBasicStyle;

        /// <summary>
        /// If loading either dictionary fails, the constructor throws, which leaves the whole type
        /// unusable: every later access to StyleResource fails with a TypeInitializationException.
        /// </summary>
        static StyleResource()
        {
            try
            {
                _resdict = new ResourceDictionary();
                ResourceDictionary genericDictionary = new ResourceDictionary();
                genericDictionary.Source = new Uri("/CustomControlLibrary;component/Themes/Generic.xaml", UriKind.Relative);
                // Generic.xaml is added first, so for a key defined in both files its entry is the
                // one GetStyle returns.
                _resdict.MergedDictionaries.Add(genericDictionary);

                ResourceDictionary wpfDictionary = new ResourceDictionary();
                wpfDictionary.Source = new Uri("/CustomControlLibrary;component/Themes/WPF.xaml", UriKind.Relative);
                _resdict.MergedDictionaries.Add(wpfDictionary);

            }
            catch (Exception ex)
            {
                throw new Exception("Fialed to Intial StyleResource.");
            }
        }

        public static Style ImageCenterStyle
        {
            get
            {
                if (imageCenterStyle == null)
                {
                    imageCenterStyle = GetStyle("ImageCenterStyle");
                }
                return imageCenterStyle;
            }
        }

        public static Style ImageCenterNoneStyle
        {
            get
            {
                if (imageCenterNoneStyle == null)
                {
                    imageCenterNoneStyle = GetStyle("ImageCenterNoneStyle");
                }
                return imageCenterNoneStyle;
            }
        }

        public static Style ImageCenterUniformToFillStyle
        {
            get
            {
                if (imageCenterUniformToFillStyle == null)
                {
                    imageCenterUniformToFillStyle = GetStyle("ImageCenterUniformToFillStyle");
                }
                return imageCenterUniformToFillStyle;
            }
        }

        public static Style ImageCenterFillStyle
        {
            get
            {
                if (imageCenterFillStyle == null)
                {
                    imageCenterFillStyle = GetStyle("ImageCenterFillStyle");
                }
                return imageCenterFillStyle;
            }
        }

        public static Style TextBlockCenterStyle
        {
            get
            {
                if (textCenterStyle == null)
                {
                    // The property is named TextBlockCenterStyle but looks up the key
                    // TextCenterStyle.
                    textCenterStyle = GetStyle("TextCenterStyle");
                }
                return textCenterStyle;
            }
        }

        public static Style TextBoxBasicStyle
        {
            get
            {
                if (textBoxBasicStyle == null)
                {
                    textBoxBasicStyle = GetStyle("TextBoxBasicStyle");
                }
                return textBoxBasicStyle;
            }
        }

        /// <summary>
        /// Returns the first non-null value found under the key, cast to Style. A value of another
        /// type gives null without searching the next dictionary, and an exception while reading
        /// one dictionary is ignored so the search moves on to the next.
        /// </summary>
        public static Style GetStyle(string stylekey)
        {
            try
            {
                foreach (ResourceDictionary res in _resdict.MergedDictionaries)
                {
                    try
                    {
                        if (res[stylekey] != null)
                        {
                            return res[stylekey] as Style;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
                // Any failure while enumerating the dictionaries also yields null, so callers must
                // handle a null Style rather than an exception.
                return null;
            }
            return null;
        }

    }
}
