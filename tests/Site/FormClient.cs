/*
 * Stands in for a browser in site tests, built on one HttpClient. A shared cookie container and
 * automatic redirects carry session state from request to request. Every response goes through
 * Load, which records Html and the final Url, parses the page's first form into Fields, and
 * follows any form with id "autopost". Tests change Fields with Set, and Raise, Click and Submit
 * then post all fields plus one extra value to the form's action. Attr, IsDisabled and IsHidden
 * scan every tag on the current page with regular expressions, matching ids and names by suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Welririx.Billing.Tests
{
    /// <summary>A small browser stand-in: cookies, redirects, the page's first form, and posting an event.</summary>
    public class FormClient : IDisposable
    {
        const RegexOptions Opts = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        /// <summary>
        /// The attribute part skips over quoted strings, so a '&gt;' inside a value does not end
        /// the tag. For example, &lt;input value="a&gt;b" name=x&gt; matches as one tag.
        /// </summary>
        static readonly Regex TagRx = new Regex(@"<(\w+)((?:[^>""']|""[^""]*""|'[^']*')*)>", Opts);
        /// <summary>
        /// Group 2 holds a double-quoted value, group 3 a single-quoted one and group 4 an unquoted
        /// one. None of them match when the attribute has no value.
        /// </summary>
        static readonly Regex AttrRx = new Regex(@"([^\s=/>""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>""']+)))?", Opts);
        static readonly Regex FormRx = new Regex(@"<form\b((?:[^>""']|""[^""]*""|'[^']*')*)>(.*?)</form>", Opts);
        static readonly Regex SelectRx = new Regex(@"<select\b((?:[^>""']|""[^""]*""|'[^']*')*)>(.*?)</select>", Opts);
        /// <summary>
        /// An option's text ends at &lt;/option&gt;, at the next &lt;option or at the end, because
        /// closing option tags may be left out.
        /// </summary>
        static readonly Regex OptionRx = new Regex(@"<option\b((?:[^>""']|""[^""]*""|'[^']*')*)>(.*?)(?=</option>|<option\b|$)", Opts);
        static readonly Regex TextareaRx = new Regex(@"<textarea\b((?:[^>""']|""[^""]*""|'[^']*')*)>(.*?)</textarea>", Opts);
        /// <summary>
        /// Input types that are never posted as field values.
        /// </summary>
        static readonly string[] NotValues = { "submit", "button", "image", "reset", "file" };

        readonly HttpClient http;
        readonly Uri baseUri;
        /// <summary>
        /// Every field name in the current form, including unchecked checkboxes and radios that
        /// have no entry in Fields, so Name can still resolve them.
        /// </summary>
        readonly HashSet<string> names = new HashSet<string>();
        /// <summary>
        /// The form's action, or "" when it has none; Post then posts back to the current Url.
        /// </summary>
        string formAction = "";

        public string Html { get; private set; } = "";
        public string Url { get; private set; }
        public IDictionary<string, string> Fields { get; private set; } = new Dictionary<string, string>();

        public FormClient(string baseUrl)
        {
            baseUri = new Uri(baseUrl);
            Url = baseUrl;
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true, AllowAutoRedirect = true };
            http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(120) };
        }

        public void Get(string pathOrUrl)
        {
            // Relative paths resolve against the constructor's base URL, not against the current
            // page.
            Load(http.GetAsync(new Uri(baseUri, pathOrUrl)).Result);
        }

        /// <summary>Sets a field named <paramref name="name"/> or ending with "$"+name; null unchecks (removes) it.</summary>
        public void Set(string name, string value)
        {
            string key = Name(name);
            // A set value replaces the parsed one. A removed key is not posted at all, just like
            // an unchecked box.
            if (value == null) Fields.Remove(key); else Fields[key] = value;
        }

        /// <summary>The full name of the field named <paramref name="name"/> or ending with "$"+name.</summary>
        public string Name(string name)
        {
            if (names.Contains(name)) return name;
            // Without an exact match, exactly one suffix match is required: "Name" finds
            // "ctl00$Main$Name". Zero or several matches throw, naming the page.
            var found = names.Where(n => n.EndsWith("$" + name, StringComparison.Ordinal)).ToList();
            if (found.Count != 1)
                throw new ArgumentException((found.Count == 0 ? "No field " : "Several fields ") + name + " on " + Url);
            return found[0];
        }

        /// <summary>Posts the form with its fields and __AEVENT=eventValue, then loads the response.</summary>
        public void Raise(string eventValue)
        {
            // Works on a copy, so __AEVENT never stays in Fields for the next post. It also
            // overrides any parsed field with the same name.
            var data = new Dictionary<string, string>(Fields) { ["__AEVENT"] = eventValue };
            Post(formAction, data);
        }

        /// <summary>Clicks the event button whose id is <paramref name="idSuffix"/> or ends with "_"+idSuffix.</summary>
        public void Click(string idSuffix)
        {
            // Only <button> tags named __AEVENT count, and the first match in page order wins. Its
            // value attribute becomes the event posted by Raise.
            var button = Tags(Html, "button").FirstOrDefault(b => Val(b, "name") == "__AEVENT" && Val(b, "id") != null
                && (Val(b, "id") == idSuffix || Val(b, "id").EndsWith("_" + idSuffix, StringComparison.Ordinal)));
            if (button == null) throw new ArgumentException("No button " + idSuffix + " on " + Url);
            Raise(Val(button, "value"));
        }

        /// <summary>Posts the form with its fields and one more, such as a message box answer.</summary>
        public void Submit(string name, string value)
        {
            Post(formAction, new Dictionary<string, string>(Fields) { [name] = value });
        }

        /// <summary>
        /// Entities are decoded first, so "a &amp; b" matches markup written as "a &amp;amp; b".
        /// The search covers the whole page, tags included.
        /// </summary>
        public bool Has(string text) { return WebUtility.HtmlDecode(Html).Contains(text); }

        /// <summary>The attribute's HTML-decoded value ("" when present without a value), or null.</summary>
        public string Attr(string elementId, string attribute)
        {
            var attrs = Find(elementId);
            if (attrs == null) throw new ArgumentException("No element " + elementId + " on " + Url);
            string v;
            // Attrs lowercases attribute names, so the requested name is lowercased to match.
            return attrs.TryGetValue(attribute.ToLowerInvariant(), out v) ? v : null;
        }

        public bool IsDisabled(string elementIdOrNameSuffix)
        {
            var attrs = Find(elementIdOrNameSuffix);
            if (attrs == null) throw new ArgumentException("No element " + elementIdOrNameSuffix + " on " + Url);
            // The presence of disabled is enough, whatever its value.
            return attrs.ContainsKey("disabled");
        }

        /// <summary>Hidden = not rendered at all (ASP.NET does not render Visible=false controls).</summary>
        public bool IsHidden(string elementIdOrNameSuffix) { return Find(elementIdOrNameSuffix) == null; }

        public void Dispose() { http.Dispose(); }

        void Post(string action, IDictionary<string, string> data)
        {
            // A relative action resolves against the current page's URL.
            var target = new Uri(new Uri(Url), string.IsNullOrEmpty(action) ? Url : action);
            Load(http.PostAsync(target, new FormUrlEncodedContent(data)).Result);
        }

        void Load(HttpResponseMessage response)
        {
            // Each response is parsed. If the page then has a form with id "autopost", its named
            // inputs are posted to its action (or to the current Url), and the new response goes
            // around the loop. Once i reaches 20, the page is kept even if it still auto-posts.
            for (int i = 0; ; i++)
            {
                Html = response.Content.ReadAsStringAsync().Result;
                // Taken from the final request, so after a redirect Url names the page actually
                // shown.
                Url = response.RequestMessage.RequestUri.ToString();
                ParseFirstForm();
                var auto = FormRx.Matches(Html).Cast<Match>().FirstOrDefault(m => Val(Attrs(m.Groups[1].Value), "id") == "autopost");
                if (auto == null || i >= 20) return;
                var data = new Dictionary<string, string>();
                foreach (var input in Tags(auto.Groups[2].Value, "input"))
                    if (Val(input, "name") != null) data[Val(input, "name")] = Val(input, "value") ?? "";
                var target = new Uri(new Uri(Url), Val(Attrs(auto.Groups[1].Value), "action") ?? Url);
                response = http.PostAsync(target, new FormUrlEncodedContent(data)).Result;
            }
        }

        void ParseFirstForm()
        {
            names.Clear();
            // Drops the previous page's fields before parsing; only the first form is read.
            Fields = new Dictionary<string, string>();
            var form = FormRx.Match(Html);
            formAction = form.Success ? Val(Attrs(form.Groups[1].Value), "action") ?? "" : "";
            if (!form.Success) return;
            string body = form.Groups[2].Value;
            foreach (var a in Tags(body, "input"))
            {
                string name = Val(a, "name"), type = (Val(a, "type") ?? "text").ToLowerInvariant();
                // Skips nameless, disabled and button-like inputs. A missing type counts as text.
                if (name == null || a.ContainsKey("disabled") || NotValues.Contains(type)) continue;
                names.Add(name);
                if (type == "checkbox" || type == "radio")
                {
                    // Checkboxes and radios are posted only when checked, with "on" when they have
                    // no value. When several radios with the same name are checked, the last one
                    // wins.
                    if (a.ContainsKey("checked")) Fields[name] = Val(a, "value") ?? "on";
                }
                else Fields[name] = Val(a, "value") ?? "";
            }
            foreach (Match s in SelectRx.Matches(body))
            {
                var a = Attrs(s.Groups[1].Value);
                string name = Val(a, "name");
                if (name == null || a.ContainsKey("disabled")) continue;
                names.Add(name);
                var options = OptionRx.Matches(s.Groups[2].Value).Cast<Match>().ToList();
                // Takes the first selected option, or else the first option, as a browser does.
                // The value comes from the value attribute, or else from the decoded, trimmed
                // option text.
                var chosen = options.FirstOrDefault(o => Attrs(o.Groups[1].Value).ContainsKey("selected")) ?? options.FirstOrDefault();
                if (chosen != null)
                    Fields[name] = Val(Attrs(chosen.Groups[1].Value), "value") ?? WebUtility.HtmlDecode(chosen.Groups[2].Value).Trim();
            }
            foreach (Match t in TextareaRx.Matches(body))
            {
                var a = Attrs(t.Groups[1].Value);
                string name = Val(a, "name");
                if (name == null || a.ContainsKey("disabled")) continue;
                names.Add(name);
                // One newline right after <textarea> is dropped, because HTML parsing ignores it.
                Fields[name] = WebUtility.HtmlDecode(Regex.Replace(t.Groups[2].Value, @"^\r?\n", ""));
            }
        }

        /// <summary>Attributes of the element whose id equals key, else whose id ends with "_"+key or name equals or ends with "$"+key.</summary>
        Dictionary<string, string> Find(string key)
        {
            // Two passes over all tags. The first looks for an exact id anywhere on the page. Only
            // if that fails does the second take the first tag whose id ends with "_"+key, or
            // whose name equals key or ends with "$"+key.
            var all = TagRx.Matches(Html).Cast<Match>().Select(m => Attrs(m.Groups[2].Value)).ToList();
            return all.FirstOrDefault(a => Val(a, "id") == key)
                ?? all.FirstOrDefault(a => (Val(a, "id") ?? "").EndsWith("_" + key, StringComparison.Ordinal)
                    || Val(a, "name") == key || (Val(a, "name") ?? "").EndsWith("$" + key, StringComparison.Ordinal));
        }

        static IEnumerable<Dictionary<string, string>> Tags(string html, string tag)
        {
            return TagRx.Matches(html).Cast<Match>()
                .Where(m => string.Equals(m.Groups[1].Value, tag, StringComparison.OrdinalIgnoreCase))
                .Select(m => Attrs(m.Groups[2].Value));
        }

        static Dictionary<string, string> Attrs(string text)
        {
            var result = new Dictionary<string, string>();
            foreach (Match m in AttrRx.Matches(text))
            {
                string name = m.Groups[1].Value.ToLowerInvariant();
                // If an attribute appears more than once, the first occurrence wins. Names are
                // matched case-insensitively through lowercasing.
                if (result.ContainsKey(name)) continue;
                // An attribute present without a value yields "".
                string raw = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Success ? m.Groups[4].Value : "";
                result[name] = WebUtility.HtmlDecode(raw);
            }
            return result;
        }

        static string Val(Dictionary<string, string> attrs, string name)
        {
            string v;
            return attrs.TryGetValue(name, out v) ? v : null;
        }
    }
}
