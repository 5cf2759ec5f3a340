/*
 * Holds a tree of named nodes, each with a string-keyed attribute bag, a list of child nodes and a
 * list of issues. Callers build the tree with the constructor, AddOrSetAtt and LstChildrens, then
 * read it back with GetTags, GetFirstTag and GetAtt. Each GetAtt call for an absent key records
 * that key in the node's LstIssues. HasIssues then walks the tree to report whether any node
 * collected one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Arsenal.Utils.DNA
{
    public class DNAData
    {
        /// <summary>
        /// The constructor starts every collection empty, so lookups on a fresh node return empty
        /// or default results instead of failing on null.
        /// </summary>
        public DNAData(string name)
        {
            Name = name;
            DictAtt = new Dictionary<string, object>();
            LstChildrens = new List<DNAData>();
            LstIssues = new List<string>();
        }

        public string Name { get; set; }
        public virtual Dictionary<string, object> DictAtt { get; set; }
        public virtual List<DNAData> LstChildrens { get; set; }
        public List<string> LstIssues { get; set; }

        public virtual bool HasAtt(string attName)
        {
            return DictAtt.ContainsKey(attName);
        }

        /// <summary>
        /// Walks the whole subtree depth first, listing a match before its own descendants, and
        /// keeps searching inside matches; the node itself is never tested. Example: root with
        /// child B named x, where B has a child C also named x, returns [B, C].
        /// </summary>
        public virtual List<DNAData> GetTags(string name)
        {
            List<DNAData> findInstances = new List<DNAData>();

            foreach (DNAData data in LstChildrens)
            {
                if (data.Name == name)
                {
                    findInstances.Add(data);
                }
                findInstances.AddRange(data.GetTags(name));
            }
            return findInstances;
        }

        /// <summary>
        /// Tests all direct children first, then searches each child's subtree in order, so a match
        /// deep under the first child wins over a shallower one under a later child; returns null
        /// when nothing in the subtree matches.
        /// </summary>
        public virtual DNAData GetFirstTag(string name)
        {
            var ret = LstChildrens.Where(a => a.Name.Equals(name));
            if (ret.Count() > 0)
            {
                return ret.First();
            }
            else
            {
                foreach (var item in LstChildrens)
                {
                    var walkerTag = item.GetFirstTag(name);
                    if (walkerTag != null)
                    {
                        return walkerTag;
                    }
                }
                //nothing
                return null;
            }
        }

        /// <summary>
        /// Stores the value boxed as object, replacing any existing value for the same key, so each
        /// key holds exactly one value.
        /// </summary>
        public virtual void AddOrSetAtt<T>(string name, T value)
        {
            if (DictAtt.ContainsKey(name))
            {
                DictAtt[name] = value;
            }
            else
            {
                DictAtt.Add(name, value);
            }
        }

        /// <summary>
        /// Converts the stored value to T with Convert for bool, short, int, double and string; any
        /// other T is parsed from the value's text as an enum, and if that parse throws, defaultAtt
        /// is returned. A missing key returns defaultAtt and appends the key to LstIssues.
        /// </summary>
        public virtual T GetAtt<T>(string attName, T defaultAtt = default)
        {

            object outAtt = defaultAtt;
            if (DictAtt.ContainsKey(attName))
            {
                if (DictAtt[attName] == null)
                {
                    // A stored null is returned as null, not as defaultAtt.
                    outAtt = null;
                }
                else
                {
                    switch (typeof(T).ToString())
                    {
                        case "System.Boolean":
                            outAtt = Convert.ToBoolean(DictAtt[attName]);
                            break;
                        case "System.Int16":
                            outAtt = Convert.ToInt16(DictAtt[attName]);
                            break;
                        case "System.Int32":
                            outAtt = Convert.ToInt32(DictAtt[attName]);
                            break;
                        case "System.Double":
                            // The "en" culture makes text such as "1.5" read as one and a half
                            // whatever the current culture of the machine is.
                            var english = new CultureInfo("en");
                            outAtt = Convert.ToDouble(DictAtt[attName], english);
                            break;
                        case "System.String":
                            outAtt = Convert.ToString(DictAtt[attName]);
                            break;
                        default:
                            var stringVal = DictAtt[attName].ToString();
                            try
                            {
                                outAtt = (T)Enum.Parse(typeof(T), stringVal);
                            }
                            catch (Exception)
                            {

                            }
                            break;
                    }
                }
            }
            else
            {
                // The lookup is logged once per call, so asking twice for the same missing key
                // adds it twice.
                LstIssues.Add(attName);
            }
            return (T)outAtt;
        }

        /// <summary>
        /// Checks this node's own issues first and only then recurses, stopping at the first child
        /// subtree that reports one.
        /// </summary>
        public virtual bool HasIssues()
        {
            bool hasIssue = LstIssues.Count() > 0;
            if (!hasIssue)
            {
                foreach (var item in LstChildrens)
                {
                    hasIssue = item.HasIssues();
                    if (hasIssue)
                    {
                        break;
                    }
                }
            }
            return hasIssue;
        }
    }
}
