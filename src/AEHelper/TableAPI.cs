/*
 * Wraps one non-spatial table and adds rows from a DataTable or a dictionary, deletes a row by
 * OID, or releases the table. Both insert paths copy only editable, non-SHAPE fields whose names
 * appear in the input. AddRows creates and stores each row on its own, while AddRow fills a
 * buffer, writes it through a buffered insert cursor and returns the new OID. Failures are
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;

namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// 非空间表操作类
    /// </summary>
    public class TableAPI : ITableAPI
    {
        /// <summary>
        /// May be null; AddRows then returns false, AddRow returns 0 and DelRow returns false.
        /// </summary>
        private ITable _CurrentTable = null;
        /// <summary>
        /// 初始化非空间表操作类
        /// </summary>
        /// <param name="pTable"></param>
        public TableAPI(ITable pTable)
        {
            _CurrentTable = pTable;
        }

        /// <summary>
        /// 获取表
        /// </summary>
        public ITable ITable
        {
            get
            {
                return _CurrentTable;
            }
        }

        /// <summary>
        /// 关闭非空间表
        /// </summary>
        public void CloseTable()
        {
            try
            {
                if (ITable != null)
                {
                    // Releases until the wrapper's count reaches zero, which detaches the runtime
                    // wrapper everywhere in the process, so other holders of the same table object
                    // lose it too.
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(ITable) > 0) { }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 使用Datatable插入多行记录
        /// </summary>
        /// <param name="pTable">数据表</param>
        public object AddRows(DataTable pTable)
        {
            bool rf = false;
            try
            {
                if (_CurrentTable != null && pTable != null)
                {
                    foreach (DataRow item in pTable.Rows)
                    {
                        IRow irow = _CurrentTable.CreateRow();
                        for (int i = 0; i < irow.Fields.FieldCount; i++)
                        {
                            IField field = irow.Fields.get_Field(i);
                            if (field.Name.ToUpper() == "SHAPE") continue;
                            if (!pTable.Columns.Contains(field.Name)) continue;
                            if (field.Editable) //要素集的几何信息自动维护会报错
                            {
                                // Values are passed as they are, DBNull included, and a value the
                                // field cannot take throws.
                                irow.set_Value(i, item[field.Name]);
                            }
                        }
                        // Each row is stored on its own, so if a later row throws, the rows before
                        // it are already written.
                        irow.Store();
                    }
                    rf = true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return rf;
        }

        /// <summary>
        /// 使用字典的方式插入一行记录
        /// </summary>
        /// <param name="pDic">Key对应字段，Value表示字段对应值</param>
        /// <returns></returns>
        public object AddRow(Dictionary<string, object> pDic)
        {
            ICursor cursor = null;
            try
            {
                if (_CurrentTable != null && pDic != null && pDic.Keys != null)
                {
                    IRowBuffer rows = _CurrentTable.CreateRowBuffer();
                    for (int i = 0; i < rows.Fields.FieldCount; i++)
                    {
                        IField temp = rows.Fields.get_Field(i);
                        if (!temp.Editable) continue;
                        if (temp.Name.ToUpper() == "SHAPE") continue;
                        // Uses the dictionary's own key comparer, so matching is case-sensitive
                        // unless the caller built the dictionary with another comparer.
                        if (!pDic.Keys.Contains(temp.Name)) continue;
                        // A value whose boxed type does not suit the field is skipped; the text
                        // "12" for an Integer field leaves that field at its default. Field types
                        // with no test here, such as GUID, take any value.
                        if (temp.Type == esriFieldType.esriFieldTypeString)
                        {
                            if (!(pDic[temp.Name] is string)) continue;
                        }
                        else if (temp.Type == esriFieldType.esriFieldTypeDate)
                        {
                            if (!(pDic[temp.Name] is DateTime)) continue;
                        }
                        else if (temp.Type == esriFieldType.esriFieldTypeDouble)
                        {
                            // Double fields accept double or decimal; a float is skipped.
                            if (!(pDic[temp.Name] is double || pDic[temp.Name] is decimal)) continue;
                        }
                        else if (temp.Type == esriFieldType.esriFieldTypeInteger)
                        {
                            // Integer fields take an int or a long and small integer fields a
                            // short or an int; other boxed types are skipped.
                            if (!(pDic[temp.Name] is int || pDic[temp.Name] is long)) continue;
                        }
                        else if (temp.Type == esriFieldType.esriFieldTypeSmallInteger)
                        {
                            if (!(pDic[temp.Name] is short || pDic[temp.Name] is int)) continue;
                        }
                        rows.set_Value(i, pDic[temp.Name]);
                    }
                    cursor = _CurrentTable.Insert(true);
                    // InsertRow returns the new row's OID, which the method hands back after Flush
                    // writes the buffered row.
                    object OID = cursor.InsertRow(rows);
                    cursor.Flush();
                    return OID;
                }
                // A boxed 0 is returned when the table or the dictionary is null.
                return 0;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (cursor != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                }
            }
        }

        /// <summary>
        /// 删除OID对应的行记录
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        public bool DelRow(int OID)
        {
            bool rf = false;
            try
            {
                if (_CurrentTable != null)
                {
                    // GetRow fetches the stored row by OID.
                    IRow pRow = _CurrentTable.GetRow(OID);
                    // Throws if the OID is not found; Delete removes the row at once, so no Store
                    // follows it.
                    pRow.Delete();
                    rf = true;
                }
                return rf;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
