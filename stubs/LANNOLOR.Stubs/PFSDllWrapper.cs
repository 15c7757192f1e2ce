// Stand-in for the maker's parameter-file library (LANNOLOR.PFS.PFSDllWrapper): a small reader
// and writer of the plain-text parameter format. Targets and sections open with [NAME] and close
// with "EndSect  // NAME"; keyword lines are "name = value, value, ...". Strings stand in single
// quotes, file names between bars, booleans as true/false, numbers in the invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LANNOLOR.PFS
{
    public static class PFSDllWrapper
    {
        private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        private class Node
        {
            public IntPtr Handle;
        }

        private class Param : Node
        {
            public char Kind; // 'n' number, 's' string, 'f' file name, 'b' boolean
            public string Text;
        }

        private class Keyword
        {
            public string Name;
            public List<Param> Params = new List<Param>();
        }

        private class Section : Node
        {
            public string Name;
            public Section Parent;
            public List<object> Items = new List<object>();
        }

        private class PfsFile : Section
        {
            public Section Current;
            public Keyword LastKeyword;
        }

        private static IntPtr HandleOf(Node node)
        {
            if (node == null)
                return IntPtr.Zero;
            if (node.Handle == IntPtr.Zero)
                node.Handle = GCHandle.ToIntPtr(GCHandle.Alloc(node));
            return node.Handle;
        }

        private static T Get<T>(IntPtr handle) where T : class
        {
            return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as T;
        }

        public static IntPtr pfsCreate()
        {
            PfsFile file = new PfsFile();
            file.Current = file;
            return HandleOf(file);
        }

        public static void pfsAddTarget(IntPtr hFile, string name)
        {
            pfsAddSection(hFile, name);
        }

        public static void pfsAddSection(IntPtr hFile, string name)
        {
            PfsFile file = Get<PfsFile>(hFile);
            Section section = new Section { Name = name, Parent = file.Current };
            file.Current.Items.Add(section);
            file.Current = section;
        }

        public static void pfsEndSection(IntPtr hFile)
        {
            PfsFile file = Get<PfsFile>(hFile);
            if (file.Current.Parent != null)
                file.Current = file.Current.Parent;
        }

        public static void pfsAddKeyword(IntPtr hFile, string name, params object[] values)
        {
            PfsFile file = Get<PfsFile>(hFile);
            file.LastKeyword = new Keyword { Name = name };
            file.Current.Items.Add(file.LastKeyword);
            foreach (object value in values)
                AddValue(file, value);
        }

        public static void pfsAddKeywordFilename(IntPtr hFile, string name, string fileName)
        {
            pfsAddKeyword(hFile, name);
            pfsAddFilename(hFile, fileName);
        }

        public static void pfsAddInt(IntPtr hFile, int value) { AddValue(Get<PfsFile>(hFile), value); }

        public static void pfsAddDouble(IntPtr hFile, double value) { AddValue(Get<PfsFile>(hFile), value); }

        public static void pfsAddBool(IntPtr hFile, bool value) { AddValue(Get<PfsFile>(hFile), value); }

        public static void pfsAddString(IntPtr hFile, string value) { AddValue(Get<PfsFile>(hFile), value); }

        public static void pfsAddFilename(IntPtr hFile, string value)
        {
            Get<PfsFile>(hFile).LastKeyword.Params.Add(new Param { Kind = 'f', Text = value ?? "" });
        }

        private static void AddValue(PfsFile file, object value)
        {
            Param param = new Param { Kind = 'n' };
            if (value is bool)
            {
                param.Kind = 'b';
                param.Text = (bool)value ? "true" : "false";
            }
            else if (value is double || value is float)
                param.Text = ((IFormattable)value).ToString("R", ci);
            else if (value is string || value == null)
            {
                param.Kind = 's';
                param.Text = (string)value ?? "";
            }
            else
                param.Text = Convert.ToString(value, ci);
            file.LastKeyword.Params.Add(param);
        }

        public static void pfsWrite(IntPtr hFile, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            WriteItems(sb, Get<PfsFile>(hFile), "");
            File.WriteAllText(fileName, sb.ToString());
        }

        private static void WriteItems(StringBuilder sb, Section section, string indent)
        {
            foreach (object item in section.Items)
            {
                Section child = item as Section;
                if (child != null)
                {
                    sb.Append(indent).Append('[').Append(child.Name).Append("]\n");
                    WriteItems(sb, child, indent + "   ");
                    sb.Append(indent).Append("EndSect  // ").Append(child.Name).Append("\n\n");
                    continue;
                }
                Keyword keyword = (Keyword)item;
                sb.Append(indent).Append(keyword.Name).Append(" =");
                for (int i = 0; i < keyword.Params.Count; i++)
                {
                    Param p = keyword.Params[i];
                    sb.Append(i == 0 ? " " : ", ");
                    if (p.Kind == 's')
                        sb.Append('\'').Append(p.Text).Append('\'');
                    else if (p.Kind == 'f')
                        sb.Append('|').Append(p.Text).Append('|');
                    else
                        sb.Append(p.Text);
                }
                sb.Append('\n');
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero for a missing file.
        /// </summary>
        public static IntPtr pfsLoadFile(string fileName, bool check)
        {
            if (!File.Exists(fileName))
                return IntPtr.Zero;
            string text = File.ReadAllText(fileName);
            IntPtr hFile = pfsCreate();
            PfsFile file = Get<PfsFile>(hFile);
            int pos = 0;
            while (pos < text.Length)
            {
                char c = text[pos];
                if (char.IsWhiteSpace(c))
                {
                    pos++;
                }
                else if (c == '[')
                {
                    int end = text.IndexOf(']', pos);
                    pfsAddSection(hFile, text.Substring(pos + 1, end - pos - 1).Trim());
                    pos = end + 1;
                }
                else if (string.CompareOrdinal(text, pos, "EndSect", 0, 7) == 0)
                {
                    pfsEndSection(hFile);
                    pos = LineEnd(text, pos);
                }
                else if (c == '/' && pos + 1 < text.Length && text[pos + 1] == '/')
                {
                    pos = LineEnd(text, pos);
                }
                else
                {
                    int eq = text.IndexOf('=', pos);
                    pfsAddKeyword(hFile, text.Substring(pos, eq - pos).Trim());
                    pos = ReadParams(text, eq + 1, file.LastKeyword);
                }
            }
            return hFile;
        }

        private static int LineEnd(string text, int pos)
        {
            int end = text.IndexOf('\n', pos);
            return end < 0 ? text.Length : end + 1;
        }

        private static int ReadParams(string text, int pos, Keyword keyword)
        {
            while (pos < text.Length)
            {
                char c = text[pos];
                if (c == '\n')
                    return pos + 1;
                if (c == ' ' || c == '\t' || c == '\r' || c == ',')
                {
                    pos++;
                    continue;
                }
                Param param = new Param { Kind = 'n' };
                if (c == '\'' || c == '|')
                {
                    int end = text.IndexOf(c, pos + 1);
                    param.Kind = c == '|' ? 'f' : 's';
                    param.Text = text.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                }
                else
                {
                    int end = pos;
                    while (end < text.Length && text[end] != ',' && text[end] != '\n')
                        end++;
                    param.Text = text.Substring(pos, end - pos).Trim();
                    if (param.Text == "true" || param.Text == "false")
                        param.Kind = 'b';
                    pos = end;
                }
                keyword.Params.Add(param);
            }
            return pos;
        }

        public static void pfsClose(ref IntPtr hFile)
        {
            Release(Get<PfsFile>(hFile));
            hFile = IntPtr.Zero;
        }

        private static void Release(Section section)
        {
            foreach (object item in section.Items)
            {
                if (item is Section)
                    Release((Section)item);
                else
                    foreach (Param p in ((Keyword)item).Params)
                        Free(p);
            }
            Free(section);
        }

        private static void Free(Node node)
        {
            if (node.Handle != IntPtr.Zero)
                GCHandle.FromIntPtr(node.Handle).Free();
            node.Handle = IntPtr.Zero;
        }

        public static IntPtr pfsTargetByNameNum(IntPtr hFile, string name, int num)
        {
            return pfsSectionByNameNum(hFile, name, num);
        }

        /// <summary>
        /// The num-th (from 1) direct child section of that name, else IntPtr.Zero.
        /// </summary>
        public static IntPtr pfsSectionByNameNum(IntPtr hSection, string name, int num)
        {
            Section section = Get<Section>(hSection);
            if (section == null)
                return IntPtr.Zero;
            foreach (object item in section.Items)
            {
                Section child = item as Section;
                if (child != null && child.Name == name && --num == 0)
                    return HandleOf(child);
            }
            return IntPtr.Zero;
        }

        private static Param FindParam(IntPtr hSection, string name, int kwNum, int paramNum)
        {
            Section section = Get<Section>(hSection);
            if (section == null)
                return null;
            foreach (object item in section.Items)
            {
                Keyword keyword = item as Keyword;
                if (keyword != null && keyword.Name == name && --kwNum == 0)
                    return paramNum >= 1 && paramNum <= keyword.Params.Count ? keyword.Params[paramNum - 1] : null;
            }
            return null;
        }

        public static IntPtr pfsKeywordParam(IntPtr hSection, string name, int kwNum, int paramNum)
        {
            return HandleOf(FindParam(hSection, name, kwNum, paramNum));
        }

        public static double pfsGetDouble(IntPtr hParam)
        {
            return double.Parse(Get<Param>(hParam).Text, ci);
        }

        public static int pfsGetNoKeywords(IntPtr hSection)
        {
            Section section = Get<Section>(hSection);
            return section == null ? 0 : section.Items.FindAll(item => item is Keyword).Count;
        }

        /// <summary>
        /// Value paramNum of the kwNum-th keyword of that name (both from 1), converted to T, else
        /// the default.
        /// </summary>
        public static T pfsGetKeywordParam<T>(IntPtr hSection, string name, int kwNum, int paramNum, T defaultValue)
        {
            Param param = FindParam(hSection, name, kwNum, paramNum);
            if (param == null)
                return defaultValue;
            Type type = typeof(T);
            if (type == typeof(string))
                return (T)(object)param.Text;
            if (type == typeof(bool))
                return (T)(object)(param.Kind == 'b' ? param.Text == "true" : double.Parse(param.Text, ci) != 0);
            if (param.Kind == 'b')
                return (T)Convert.ChangeType(param.Text == "true" ? 1 : 0, type, ci);
            if (type.IsEnum)
                return (T)Enum.ToObject(type, int.Parse(param.Text, ci));
            return (T)Convert.ChangeType(param.Text, type, ci);
        }

        public static string pfsGetKeywordFilename(IntPtr hSection, string name, int kwNum, int paramNum, string defaultValue)
        {
            return pfsGetKeywordParam<string>(hSection, name, kwNum, paramNum, defaultValue);
        }
    }
}
