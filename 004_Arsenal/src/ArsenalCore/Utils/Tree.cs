using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace ArsenalCore.Utils
{
    /// <summary>
    /// Folder holding objects and subfolders. Subfolders are found by Key and saved as nodes named
    /// "Tree".
    /// </summary>
    public class Tree<T>
    {
        const string TREE_NODE = "Tree";
        const string TREE_ATT_Key= "Key";
        const string TREE_ATT_Name = "Name";
        public Tree(string key)
        {
            Key = key;
            LstObj = new List<T>();
            LstNodes = new List<Tree<T>>();
        }
        /// <summary>
        /// Rebuilds the folder from DNA. Children named "Tree" become subfolders, and every other
        /// child is handed to getNewObj. So an object must never serialize under the name "Tree".
        /// </summary>
        public Tree(DNAData dna, Func<DNAData, T> getNewObj)
        {
            Key = dna.GetAtt<string>(TREE_ATT_Key);
            Name = dna.GetAtt<string>(TREE_ATT_Name);
            LstObj = new List<T>();
            LstNodes = new List<Tree<T>>();
            foreach (var node in dna.LstChildrens)
            {
                //Entrou em uma sub pasta! esse node eh requisitado recursivamente
                if (node.Name == TREE_NODE)
                {
                    LstNodes.Add(new Tree<T>(node, getNewObj));
                }
                //Instanciou um objeto do tipo desejado!
                else
                {
                    LstObj.Add(getNewObj(node));
                }
            }
        }

        //Public Properties
        public string Key { get; set; }
        public List<T> LstObj { get; set; }
        public List<Tree<T>> LstNodes { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Generate a DNA tree based in the node, parents an childrens.
        /// </summary>
        /// <param name="getDNAObj">function to get a DNADATA</param>
        /// <returns>a DNA containing all subtree and the it self node</returns>
        public DNAData GetDNA(Func<T, DNAData> getDNAObj)
        {
            // Subfolders are written before objects. Loading sorts them by node name, so that
            // order is not relied on.
            DNAData dna = new DNAData(TREE_NODE);
            dna.AddOrSetAtt<string>(TREE_ATT_Key, Key);
            dna.AddOrSetAtt<string>(TREE_ATT_Name, Name);

            //Add all sub tree of nodes
            foreach (var node in LstNodes)
            {
                dna.LstChildrens.Add(node.GetDNA(getDNAObj));
            }

            //Addd all instanciated objects
            foreach (var obj in LstObj)
            {
                dna.LstChildrens.Add(getDNAObj(obj));
            }
            return dna;
        }

        /// <summary>
        /// Get an object looking for a Path
        /// </summary>
        /// <param name="path">Path to look for</param>
        /// <returns>Null if no object was found, or it founds </returns>
        public T GetObject(string path)
        {
            // Example: "a.b.x" finds the subfolder with Key "a", recurses with "b.x", and finally
            // matches an object whose ToString() is "x".
            string[] ListPath = path.Split('.');

            //Arrived final before ending the lookup
            if (ListPath.Count() == 1)
            {
                //Its returning a object to be watched
                return LstObj.FirstOrDefault(c => c.ToString() == path);
            }
            else
            {
                //Look for the one I want
                Tree<T> Found = LstNodes.FirstOrDefault(c => c.Key == ListPath[0]);
                //The path was wrong since the Value it needed is not here
                if (Found == null)
                {
                    // Gives null for reference types and the zero value for value types.
                    return default;
                }
                else
                {
                    // Drops the first segment and its dot: "a.b.x" loses 2 characters and becomes
                    // "b.x".
                    return Found.GetObject(path.Remove(0, ListPath[0].Count() + 1));
                }
            }
        }
    }
}
