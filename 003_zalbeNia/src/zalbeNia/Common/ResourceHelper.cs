/*
 * Keeps a string table for the current language so lookups work from any thread.
 * ChangeSystemLanguage swaps the language dictionary in the application resources and rebuilds the
 * table. Before that, the first GetString call on the UI thread builds the table from whichever
 * language dictionary is already merged. GetString falls back to the key itself, so a missing
 * entry shows its key.
 */
using jalnoRo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace zalbeNia.Common
{
    /// <summary>
    /// 多语言资源（Resource/Language/zh-CN.xaml、en-US.xaml）
    /// </summary>
    public static class ResourceHelper
    {
        private const string LanguageFolder = "Resource/Language/";

        /// <summary>
        /// 当前语言字符串表（后台线程也可读取）
        /// </summary>
        private static Dictionary<string, string> _strings;

        /// <summary>
        /// 按Key取当前语言的字符串，找不到时返回Key本身
        /// </summary>
        public static string GetString(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // Before any table exists, a call from a background thread gets null from LoadCurrent
            // and returns the key; a later call on the UI thread builds the table.
            var strings = _strings ?? LoadCurrent();
            if (strings != null && strings.TryGetValue(key, out var value))
            {
                return value;
            }
            return key;
        }

        /// <summary>
        /// 切换系统语言（"zh"：中文，"en"：英文）
        /// </summary>
        public static void ChangeSystemLanguage(string language)
        {
            // Any value other than "en", including null, selects zh-CN.xaml.
            string file = language == "en" ? "en-US.xaml" : "zh-CN.xaml";
            try
            {
                var dict = new ResourceDictionary
                {
                    Source = new Uri($"pack://application:,,,/zalbeNia;component/{LanguageFolder}{file}", UriKind.Absolute)
                };
                var app = Application.Current;
                if (app != null)
                {
                    // Every merged dictionary from the language folder is removed before the new
                    // one is added, so only one language stays merged.
                    foreach (var d in FindLanguageDictionaries(app).ToList())
                    {
                        app.Resources.MergedDictionaries.Remove(d);
                    }
                    app.Resources.MergedDictionaries.Add(dict);
                }
                _strings = ToTable(dict);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the previous string table is kept, since
                // _strings is assigned only after everything else succeeds.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 取程序资源中已合并的语言字典
        /// </summary>
        private static Dictionary<string, string> LoadCurrent()
        {
            var app = Application.Current;
            if (app == null || !app.Dispatcher.CheckAccess())
            {
                return null;
            }
            // The last merged language dictionary is used, matching WPF's rule that later merged
            // dictionaries win. If none is found the table stays null, and the next call tries
            // again.
            var dict = FindLanguageDictionaries(app).LastOrDefault();
            if (dict != null)
            {
                _strings = ToTable(dict);
            }
            return _strings;
        }

        private static IEnumerable<ResourceDictionary> FindLanguageDictionaries(Application app)
        {
            return app.Resources.MergedDictionaries
                .Where(d => d.Source != null && d.Source.OriginalString.Contains(LanguageFolder));
        }

        private static Dictionary<string, string> ToTable(ResourceDictionary dict)
        {
            var table = new Dictionary<string, string>();
            foreach (DictionaryEntry entry in dict)
            {
                // Only entries whose key and value are both strings are kept.
                if (entry.Key is string k && entry.Value is string v)
                {
                    table[k] = v;
                }
            }
            return table;
        }
    }
}
