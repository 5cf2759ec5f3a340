/*
 * Keeps per-drawing style settings and a lazily loaded catalogue of composite geometry. MdStyleMgd
 * looks up settings for the active document, creating one that reads the drawing's named objects
 * dictionary when none is stored. Assigning MdStyleMgd stores the value and writes its data back
 * to that dictionary. GetComplexGeometry loads an XML file beside the assembly once and indexes
 * its child nodes by group attribute. It then turns each child node of the requested group into
 * line, text, hatch or circle objects. RestartComplexGeo clears that cache so the next call
 * reloads the file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ArsenalCoreACAD.CadProperties;
using System.Collections.Generic;
using Arsenal.Core.Utils;
using ArsenalCoreACAD.Geometrics;
using Arsenal.Utils.DNA;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ArsenalCoreACAD.Service
{
    /// <summary>
    /// Classe levantamento de dados CAD 
    /// </summary>
    public static class CadController
    {
        /// <summary>
        /// Dicionario que devem ter suas propriedades armazenadas
        /// </summary>
        static Dictionary<Document, MDCadStyleMgd> lstAtualMasterTable = new Dictionary<Document, MDCadStyleMgd>();

        /// <summary>
        /// Propriedades gerais de acordo com o arquivo aberto
        /// </summary>
        public static MDCadStyleMgd MdStyleMgd
        {
            // Keyed by the document active at the time of the call, so a different open drawing
            // gets its own settings object.
            get
            {
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                return lstAtualMasterTable.GetOrAdd(doc, () => new MDCadStyleMgd(readNod: true));
            }
            set
            {
                // Stored under the active document and then written out, so the in-memory value
                // and the drawing's data are both updated.
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                lstAtualMasterTable.AddOrSet(doc, value);
                DNAExtensionDictionary.WriteNOD(value.GetDNA(DNAPathConsts.REGION_Way));
            }
        }


        /// <summary>
        /// Null means not yet loaded. Once loaded it stays non-null, even when empty, until
        /// RestartComplexGeo resets it.
        /// </summary>
        static Dictionary<string, DNACadData> dicGeoLink;
        /// <summary>
        /// Pega Geometrias já ajeitadas para aparecer nos menues
        /// </summary>
        /// <param name="group">Grupo da geometria, não é o nome o campo é o Group mesmo</param>
        public static List<ArseEntity> GetComplexGeometry(string group)
        {
            List<ArseEntity> lstRet = new List<ArseEntity>();
            if (dicGeoLink is null)
            {
                dicGeoLink = new Dictionary<string, DNACadData>();
                string pathCustomization = System.IO.Path.Combine(System.IO.Path.GetDirectoryName
                    (System.Reflection.Assembly.GetExecutingAssembly().Location), DNAPathConsts.REGION_PATH_DB_COMPOSITION);
                // When the file is absent the dictionary stays empty but non-null. Every group
                // then yields an empty list, and nothing retries the load until a reset.
                if (System.IO.File.Exists(pathCustomization))
                {
                    DNACadData data = new DNACadData(DNAParserXML.ReadXML(pathCustomization, DNAPathConsts.REFERENCE_GEO_DB_COMP));
                    foreach (DNACadData d in data.LstChildrens)
                    {
                        string currGroup = d.GetAtt<string>(DNAPathConsts.REFERENCE_GEO_DB_COMP_NODE_GROUP_ATT);
                        // A repeated group attribute replaces the earlier entry, so the whole file
                        // still loads.
                        dicGeoLink[currGroup] = d;
                    }
                }
            }
            // An unknown group returns an empty list instead of throwing.
            if (dicGeoLink.ContainsKey(group))
            {
                foreach (DNACadData item in dicGeoLink[group].LstChildrens)
                {
                    // Children are converted in file order. Nodes whose name matches none of the
                    // four kinds are skipped.
                    if (item.Name == DNAPathConsts.REFERENCE_GEO_DB_COMP_NODE_LINE)
                    {
                        ArseLine geo = new ArseLine(item);
                        lstRet.Add(geo);
                    }
                    else if (item.Name == DNAPathConsts.REFERENCE_GEO_DB_COMP_NODE_TEXT)
                    {
                        ArseText geo = new ArseText(item);
                        lstRet.Add(geo);
                    }
                    else if (item.Name == DNAPathConsts.REFERENCE_GEO_DB_COMP_NODE_HATCH)
                    {
                        ArseHatch geo = new ArseHatch(item);
                        lstRet.Add(geo);
                    }

                    if (item.Name == DNAPathConsts.REFERENCE_GEO_DB_COMP_NODE_CIRCLE)
                    {
                        ArseCircle geo = new ArseCircle(item);
                        lstRet.Add(geo);
                    }
                }
            }

            return lstRet;
        }

        /// <summary>
        /// Reseta caso seja perciso recarregar a customização.
        /// </summary>
        public static void RestartComplexGeo()
        {
            // Only the cache reference is cleared, so the file is read again on the next
            // GetComplexGeometry call.
            dicGeoLink = null;
        }
    }
}
