/*
 * Stores a tree of DNAData as nested DBDictionary objects and reads it back as DNACadData, either
 * under an object's extension dictionary or under a database's named objects dictionary. Each node
 * becomes a sub-dictionary named after the node, each attribute becomes an Xrecord holding one
 * TypedValue, and each child node becomes a nested sub-dictionary; both writing and reading work
 * by recursion. The object-level writer can also tag the object with XData under a registered
 * application name, and the object-level clearer removes the sub-dictionary and that XData again.
 * The public entry points open their own transaction through MGDTransaction, while the helpers
 * that take a Transaction expect the caller's open one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
namespace Arsenal.Utils.DNA
{
	public static class DNAExtensionDictionary
	{
		/// <summary>
		/// Registers regAppName in the RegAppTable when it is absent, since XData may only name a
		/// registered application, then writes XData holding the name and a real 0 as a marker. The
		/// table is opened for read and upgraded only when a record must be added.
		/// </summary>
		public static void SetRegAppNameOnObject(Autodesk.AutoCAD.DatabaseServices.Transaction tr, DBObject obj, string regAppName)
		{
			Database db = obj.Database;
			RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);

			if (!rat.Has(regAppName))
			{
				rat.UpgradeOpen();

				// Append a AppRegistry Table Record
				RegAppTableRecord ratr = new RegAppTableRecord();
				ratr.Name = regAppName;
				rat.Add(ratr);
				tr.AddNewlyCreatedDBObject(ratr, true);
			}
            ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName), 
				new TypedValue((int)DxfCode.ExtendedDataReal, 0));

			obj.UpgradeOpen();
			obj.XData = rb;
			rb.Dispose(); rb = null; // Avoid a memory leak
		}


		/// <summary>
		/// Clears the XData of every application named in the object's XData. Assigning a buffer
		/// that holds only an application name removes that application's data. The names come from
		/// an array snapshot taken before the loop, so each assignment leaves the rest of the
		/// iteration intact.
		/// </summary>
		public static void UnsetRegAppNameOnObject(DBObject obj)
		{
			// Records whether an upgrade was needed, so that an object the caller opened read-only
			// is downgraded again and a write-enabled one stays as it was.
			bool upgradedOpen = false;

			if (obj.IsWriteEnabled == false)
			{
				obj.UpgradeOpen();
				upgradedOpen = true;
			}

			Database db = obj.Database;

			ResultBuffer rb = obj.XData;
			if (rb != null)
			{
				foreach (TypedValue tv in rb.AsArray().Where(r => r.TypeCode == (int)DxfCode.ExtendedDataRegAppName))
				{
					obj.XData = new ResultBuffer(tv);
				}
			}

			if (upgradedOpen)
			{
				obj.DowngradeOpen();
			}
		}

		/// <summary>
		/// Does nothing for an invalid id. Otherwise it makes sure the object has an extension
		/// dictionary, writes the DNAData tree into it and, when regAppName is given, marks the
		/// object with that application's XData in the same transaction.
		/// </summary>
		public static void WrhiteObjectDictionary(DNAData dnaData, ObjectId objId, string regAppName = null)
		{
			if (objId.IsValid)
			{
				MGDTransaction.Open((doc, ed, db, tr, pm) => {
					DBObject obj = tr.GetObject(objId, OpenMode.ForRead);
					// try Gets object extenion dictionary or create it when it doesn't exist.
					if (obj.ExtensionDictionary.IsNull)
					{
						obj.UpgradeOpen();
						obj.CreateExtensionDictionary();
					}
					DBDictionary exDic = tr.GetObject(obj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
					WrhiteDictionaryContent(dnaData, exDic, tr);

					if (regAppName != null)
					{
						SetRegAppNameOnObject(tr, obj, regAppName);
					}
				}, null, true, true);
			}
		}

		public static void WriteNOD(DNAData dnaData, Database dbToWrhite =null) 
		{
            // A null database falls back to the working database.
            if (dbToWrhite == null) dbToWrhite = HostApplicationServices.WorkingDatabase;

            MGDTransaction.Open((doc, ed, db, tr, pm) => {
                // The tree is written under the root named objects dictionary, so the top node's
                // name becomes an entry of that dictionary.
                DBDictionary nod = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                WrhiteDictionaryContent(dnaData, nod, tr);
            }, dbToWrhite, true, false);
        }

		/// <summary>
		/// A plain DNAData is wrapped in a DNACadData so that GetDxfAtt and ClearBeforeWirte are
		/// available; its children are wrapped the same way.
		/// </summary>
		public static void WrhiteDictionaryContent(DNAData dnaData, DBDictionary dicContainer, Transaction tr )
		{
			DNACadData dnaCad = null;
			if (dnaData is DNACadData) dnaCad = dnaData as DNACadData;
			else dnaCad = new DNACadData(dnaData);		

			// With ClearBeforeWirte set, the old sub-dictionary is erased first, so the write
			// starts from an empty one. Otherwise an existing sub-dictionary is reused and its
			// entries are merged with the new ones.
			if (dnaCad.ClearBeforeWirte) ClearDictionary(dicContainer, dnaCad.Name, tr);

			// New container
			var exNewDic = new DBDictionary();
			exNewDic.TreatElementsAsHard = true;

			if (dicContainer.Contains(dnaCad.Name))
			{
				exNewDic = tr.GetObject(dicContainer.GetAt(dnaCad.Name), OpenMode.ForRead) as DBDictionary;
			}
			else
			{
				dicContainer.UpgradeOpen();
				dicContainer.SetAt(dnaCad.Name, exNewDic);
				tr.AddNewlyCreatedDBObject(exNewDic,true);
			}

			// Append Att data
			var newDict = dnaCad.GetDxfAtt();
			AppendDict(tr, exNewDic, newDict);
			

			// Children are taken from the original dnaData and written under this node's
			// sub-dictionary; each recursive call wraps its own node.
			foreach (DNAData child in dnaData.LstChildrens) WrhiteDictionaryContent(child, exNewDic,tr);
		}

        /// <summary>
        /// Writes each attribute as a one-value Xrecord keyed by the attribute name. An existing
        /// entry with the same key is removed before SetAt, so every key ends up mapped to the
        /// newly created Xrecord.
        /// </summary>
        private static void AppendDict(Transaction tr, DBDictionary exNewDic, Dictionary<string, TypedValue> newDict)
        {
            foreach (var item in newDict)
            {
                ResultBuffer rbData = new ResultBuffer(item.Value);
                Xrecord xRecord = new Xrecord();
                xRecord.Data = rbData;

                exNewDic.UpgradeOpen();
                if (exNewDic.Contains(item.Key)) exNewDic.Remove(item.Key);
                exNewDic.SetAt(item.Key, xRecord);
                tr.AddNewlyCreatedDBObject(xRecord, true);
            }
        }

        /// <summary>
        /// Clear dic cad data from parent dbDic
        /// </summary>
        /// <param name="dbObjToBeWritten"></param>
        /// <param name="dicName"></param>
        /// <param name="tr"></param>
        public static void ClearDictionary(DBDictionary dbObjToBeWritten, string dicName, Transaction tr)
		{
			// A null container or an absent name leaves everything unchanged.
			if (dbObjToBeWritten == null) return;
			if (dbObjToBeWritten.Contains(dicName))
			{
				dbObjToBeWritten.UpgradeOpen();
				DBDictionary prevDic = tr.GetObject(dbObjToBeWritten.GetAt(dicName), OpenMode.ForWrite) 
					as DBDictionary;	

				// The sub-dictionary is erased and its entry removed from the parent, so a later
				// SetAt can reuse the name.
				prevDic.Erase(); 
				dbObjToBeWritten.Remove(dicName);
			}
		}

		/// <summary>
		/// Clear dic cad data from the dictionary with the given id
		/// </summary>
		/// <param name="objId"></param>
		/// <param name="dicName"></param>
		/// <param name="regAppName"></param>
		public static void ClearDictionary(ObjectId objId, string dicName, string regAppName =null)
		{
			MGDTransaction.Open((doc, ed, db, tr, pm) => {
				// If the id is not a DBDictionary, the cast yields null and the overload above
				// returns without change.
				DBDictionary dbObj = tr.GetObject(objId, OpenMode.ForWrite) as DBDictionary;

				ClearDictionary(dbObj, dicName, tr);

			}, null, true, false);
		}

		/// <summary>
		/// Clear dic cad data from object extensiondicitonary contained
		/// </summary>
		/// <param name="objId"></param>
		/// <param name="dicName"></param>
		public static void ClearObjDictionary(ObjectId objId, string dicName)
		{
			// Removes the named entry from the object's extension dictionary if it has one, then
			// strips the object's registered-application XData. UnsetRegAppNameOnObject does this
			// for every application it finds, not just one.
			MGDTransaction.Open((doc, ed, db, tr, pm) => {
				DBObject dbObj = tr.GetObject(objId, OpenMode.ForWrite);
				if (!dbObj.ExtensionDictionary.IsNull)
				{
					var exDic = tr.GetObject(dbObj.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;
					exDic.UpgradeOpen();
					if (exDic.Contains(dicName)) exDic.Remove(dicName);
				}

				UnsetRegAppNameOnObject(dbObj);
			}, null, true, false);
		}

		/// <summary>
		/// Returns null for an invalid id, an erased or invalid extension dictionary, or an absent
		/// dictName. Because the extension dictionary is created before the name check, an object
		/// without one is given an empty one even on a read.
		/// </summary>
		public static DNACadData ReadObjectDictionary(ObjectId objId,  string dictName)
		{
			DNACadData dnaRs = null;
			if (objId.IsValid)
			{
				MGDTransaction.Open((doc, ed, db, tr, pm) => {
					DBObject obj = tr.GetObject(objId,OpenMode.ForRead);
					// try Gets object extenion dictionary or create it when it doesn't exist.
					if (obj.ExtensionDictionary.IsNull)
					{
						obj.UpgradeOpen();
						obj.CreateExtensionDictionary();
					}
					if (obj.ExtensionDictionary.IsErased || !obj.ExtensionDictionary.IsValid) return;

					DBDictionary exDic = tr.GetObject(obj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
					if (!exDic.Contains(dictName)) return;
					DBDictionary dnaDic = tr.GetObject( exDic.GetAt(dictName), OpenMode.ForRead) as DBDictionary;

					dnaRs = ReadDictContent(dnaDic, tr, dictName);
				}, null, true, false);
			}

			return dnaRs;
		}

		public static DNACadData ReadNOD(string dictName, Database dbToRead = null)
		{
			DNACadData dnaRs = null;
			// A dictName missing from the named objects dictionary yields null.
			if (dbToRead == null) dbToRead = HostApplicationServices.WorkingDatabase;

            MGDTransaction.Open((doc, ed, db, tr, pm) => {
                DBDictionary nod = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (!nod.Contains(dictName))
                    return;

                DBDictionary modelDic = tr.GetObject(nod.GetAt(dictName), OpenMode.ForRead) as DBDictionary;

                dnaRs = ReadDictContent(modelDic, tr, dictName);
            }, dbToRead, true, false);

			return dnaRs;
        }

        /// <summary>
        /// Rebuilds one node. Each Xrecord entry becomes an attribute keyed by its entry name, and
        /// each sub-dictionary entry becomes a child node, read recursively and tagged with its
        /// entry name. Entries of any other type are skipped.
        /// </summary>
        public static DNACadData ReadDictContent(DBDictionary dicModel, Transaction trans, string tagName)
		{
			DNACadData dnaCadData = new DNACadData(tagName, true);

			DbDictionaryEnumerator enumerator = dicModel.GetEnumerator();

			while (enumerator.MoveNext())
			{
				string dictItemName = enumerator.Key;
				DBObject obj = trans.GetObject(enumerator.Value, OpenMode.ForRead);
				if (obj is Xrecord)
				{
					// Only the Xrecord's first TypedValue is read, and its type code picks the
					// conversion; for example, a stored Int16 7 comes back as int 7.
					TypedValue dxfData = GetDictXRecordData(dictItemName, trans, dicModel);
					object dataVal = null;
					switch (dxfData.TypeCode)
					{
						case (int)DxfCode.Bool :
							{
								dataVal = Convert.ToBoolean(dxfData.Value);
								break;
							}
						case (int) DxfCode.Int16:
						case (int) DxfCode.Int32:
							{
								dataVal = Convert.ToInt32(dxfData.Value);
								break;
							}

						case (int) DxfCode.Real:
							{
								dataVal = Convert.ToDouble(dxfData.Value);
								break;
							}
						case (int) DxfCode.Text:
							{
								string strData = Convert.ToString(dxfData.Value);
								// Text equal to KeywordStr.NULL is read back as null, so that
								// marker string never appears as an attribute value.
								if (strData == KeywordStr.NULL) dataVal = null;
								else dataVal = strData;
								break;
							}
						case (int)DxfCode.SoftPointerId:
							{
								dataVal = dxfData.Value;
								break;
							}
						case (int) DxfCode.ExtendedDataXCoordinate:
							{
								dataVal = dxfData.Value;
								break;
							}
						// Other codes pass through unconverted. This includes the default
						// TypedValue returned for a missing key, whose value is null.
						default :
							{
								dataVal = dxfData.Value;
								break;
							}
					}
					dnaCadData.DictAtt.Add(dictItemName, dataVal);
				}
				else if (obj is DBDictionary)
				{
					dnaCadData.LstChildrens.Add(ReadDictContent(obj as DBDictionary, trans,dictItemName));
				}
			}

			return dnaCadData;
		}

		/// <summary>
		/// Looks the key up again in dict and returns the first value of its Xrecord, or a default
		/// TypedValue when the key is absent.
		/// </summary>
		static private TypedValue GetDictXRecordData(string key, Transaction trans, DBDictionary dict)
		{
			if (dict.Contains(key))
				return ((Xrecord)trans.GetObject(dict.GetAt(key), OpenMode.ForRead)).Data.AsArray()[0];

			return new TypedValue() ;
		}
	}
}
