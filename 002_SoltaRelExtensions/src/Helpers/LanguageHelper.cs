/*
 * Chooses and looks up WPF localisation strings kept as per-culture XAML dictionaries under
 * /Langs. Getlanguage caches a culture name, filled lazily from the current thread's culture, and
 * LoadLanguage or GetValue overwrite it when they find it blank. LoadLanguage and GetValue load
 * dictionaries directly with Application.LoadComponent. SetLanguage instead reorders the
 * application's merged dictionaries so that the requested one takes precedence. GetLanguage
 * reduces a culture name to its language part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SoltaRel.Extensions.Helpers
{
    public class LanguageHelper
    {
        /// <summary>
        /// Backing field; null or whitespace makes the next get read the thread culture again.
        /// </summary>
        private static string getLanguage;
        public static string Getlanguage
        {
            get
            {
                if (string.IsNullOrWhiteSpace(getLanguage))
                {
                    try
                    {
                        // A culture name such as en-US or zh-CN; an empty name (invariant culture)
                        // stays blank, so the next get retries.
                        getLanguage=System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    }
                    catch
                    {
                        getLanguage = null;
                    }
                }
                return getLanguage;
            }
            private set
            {
                getLanguage = value;
            }
        }

        /// <summary>
        /// 加载语言
        /// </summary>
        public static void LoadLanguage()
        {
            ResourceDictionary myResourceDictionary = null;
            try
            {
                if (string.IsNullOrWhiteSpace(Getlanguage))
                {
                    // When no name is cached, the UI culture is forced to en-us, but the path is
                    // built from CurrentCulture, a separate property, and that name becomes the
                    // cache.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-us");

                    var langCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
                    myResourceDictionary = Application.LoadComponent(
                      new Uri("/Langs/" + langCultureInfo.Name + ".xaml", UriKind.Relative)) as ResourceDictionary;
                    Getlanguage = langCultureInfo.Name;
                }
               else
                {
                    // With a cached name present, the en-US dictionary is loaded whichever name is
                    // cached.
                    myResourceDictionary = Application.LoadComponent(new
                        Uri("/Langs/en-US.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                    

            }
            catch
            {
                // Any failure in the branches above falls back to en.xaml; a failure here
                // propagates to the caller.
                myResourceDictionary = Application.LoadComponent(
                    new Uri("/Langs/en.xaml", UriKind.Relative)) as ResourceDictionary;
            }
        }

        /// <summary>
        /// 加载语言
        /// name 语言对应的字符串，多国语言以单文件的形式加载在资源里。例如Langs/zh-Hans.xaml,Langs/en-US.xaml
        /// </summary>
        public static void SetLanguage(string name)
        {
            //构造资源库
            List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
            //填充资源库
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            //匹配，若最后没有找到匹配文件则赋值为en-US.xaml
            string requestedCulture = @"/SoltaRel;component/Langs/" + name + ".xaml";
            ResourceDictionary resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (resourceDictionary == null)
            {                
                // The fallback compares against the relative form Langs/en-US.xaml, not the
                // component path above, so it matches only a dictionary whose Source was written
                // that way.
                requestedCulture = @"Langs/en-US.xaml";
            resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            }
            //切换语言
            Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValue(string key)
        {
            // The result stays empty when the key is absent, when this call only fills the cached
            // name, or when loading throws, since every exception is swallowed.
            var value = string.Empty;
            var name = Getlanguage;
            //获取资源库
            ResourceDictionary myResourceDictionary = null;
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-us");

                    var langCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
                    myResourceDictionary = Application.LoadComponent(
                      new Uri("/Langs/" + langCultureInfo.Name + ".xaml", UriKind.Relative)) as ResourceDictionary;
                    Getlanguage = langCultureInfo.Name;
                }
                else
                {
                    myResourceDictionary = Application.LoadComponent(new
                        Uri("/Langs/" + name + ".xaml", UriKind.Relative)) as ResourceDictionary;
                     
                    // A linear scan compares each key's string form with key, and the indexer then
                    // looks up key itself.
                    foreach (var k in myResourceDictionary.Keys)
                    {
                        if (k.ToString() == key)
                        {
                            value = myResourceDictionary[key].ToString();
                            break;
                        }
                    }
                }
               

            }
            catch {
          
            }
            return value;
        }

        public static string GetLanguage(string lang)
        {
            try
            {
                // Example: zh-CN gives zh, and a name without a hyphen comes back whole; a null
                // lang throws and yields en.
                return lang.Split('-')[0];
            }
            catch
            {
                return "en";
            }
        }
    }
}
