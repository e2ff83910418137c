// Stands in for the game's PHP server: the posted form fields ($_POST) of one request.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServerStub
{
    public class Form
    {
        readonly Dictionary<string, string> f;
        public Form(Dictionary<string, string> fields) { f = fields; }

        public bool Has(string name) { return f.ContainsKey(name); }
        public string Str(string name, string def = "") { return f.TryGetValue(name, out string v) ? v : def; }

        // Numbers arrive as ints or as float strings ("12.5", from float.ToString()); PHP's intval truncates.
        public int Int(string name, int def = 0) { return f.TryGetValue(name, out string v) ? ToInt(v, def) : def; }

        public static int ToInt(string v, int def = 0)
        {
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return (int)d;
            return def;
        }

        /// <summary>The field of row <paramref name="idx"/> (CommonManagerScript.SetWeaponData/SetAccData(idx, ...)):
        /// name_idx, then nameidx, then plain name; null when none was sent.</summary>
        public string Pick(string name, int idx)
        {
            if (idx > 0)
            {
                if (f.TryGetValue(name + "_" + idx, out string a)) return a;
                if (f.TryGetValue(name + idx, out string b)) return b;
            }
            return f.TryGetValue(name, out string c) ? c : null;
        }

        /// <summary>Pick with a row prefix first: prefix + Name (e.g. "weaponRare_1", "accHp_2"), then the plain name.
        /// update_result2 carries weapon row n and accessory row n in one form, so prefixed names keep them apart.</summary>
        public string Pick(string prefix, string name, int idx)
        {
            bool own = name.Length > prefix.Length && name.StartsWith(prefix) && char.IsUpper(name[prefix.Length]);   // weaponSeq, accSeq
            string p = prefix == "" || own ? null : Pick(prefix + char.ToUpperInvariant(name[0]) + name.Substring(1), idx);
            return p ?? Pick(name, idx);
        }

        public List<int> IntList(string name)
        {
            var list = new List<int>();
            foreach (string s in Str(name).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                list.Add(ToInt(s));
            return list;
        }
    }
}
