/*
 * Turns a SQLite "db package" into Access personal geodatabases (mdb) for checking, and decrypts
 * it first when its ysj metadata marks it as encrypted. Each public entry point clears a fixed
 * subfolder beside the package, copies the package into it and points DBPath at that copy, so
 * every later SQLite read or write touches only the copy. Decryption uses SM2 to recover an SM4
 * key from ysj.pwd, then rewrites the egeometry column of three tables in place. Conversion
 * creates an mdb holding a TDBZSJJ feature dataset in the ysj WKID;
 * CreateFeatureClassAndImportData then builds each known table from its column schema, and
 * DataTableImportToMDB copies the rows and parses geometry JSON into shapes. DBToMdb makes one mdb
 * per wyrw task and collects DTBDLTBGX rows in a shared process mdb, which CreateProcessData then
 * overlays with reference layers.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GaussCalculateLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Elrozo.RuleCheck.CheckHelper
{
    /// <summary>
    /// The only instance state is DBPath, and each entry point overwrites it and clears the shared
    /// working folder. Calls that overlap for packages in the same directory would therefore delete
    /// or redirect each other's files.
    /// </summary>
    public class DBToMDBHelper
    {
        /// <summary>
        /// Path of the working SQLite copy. ExecuteDataTable and ExecuteSQL open a new connection
        /// on it for every statement, so an entry point must set it before any of those helpers
        /// run.
        /// </summary>
        private string DBPath { get; set; }

        /// <summary>
        /// 根据提供的db包，解密DB包中的SQLite数据库，并提供待检查表,主要用于进行数据光脚本检查。
        /// </summary>
        /// <param name="dbPath">db包文件</param>
        /// <param name="SM2PrivateKey">SM2的私钥</param>
        /// <param name="tempDBPath">返回数据库文件，防止后面脚本操作导致修改数据库文件，需要进行处理的数据库，</param>
        /// <returns></returns>
        public DataTable SJDecryptDB(string dbPath, string SM2PrivateKey, out string tempDBPath)
        {
            // A blank path is rejected before any file work, because Path.GetDirectoryName needs a
            // real path.
            if (string.IsNullOrWhiteSpace(dbPath))
                throw new Exception("DBPath参数为空，无法转换！");
            // The folder name is fixed, so all entry points working on packages in one directory
            // share and clear the same folder.
            string tempFolder = Path.Combine(Path.GetDirectoryName(dbPath), "质检文件夹");
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            // Clearing is best effort. The first failing delete (for example a locked file) is
            // swallowed and also ends the loop, so that file and every file after it stay in
            // place.
            try
            {
                string[] filePaths = Directory.GetFiles(tempFolder, "*.*");
                if (filePaths != null)
                {
                    foreach (var item in filePaths)
                    {
                        File.Delete(item);
                    }
                }
            }
            catch { }

            // Example: package "task.db" becomes "task_checkTemp.db" in the working folder.
            // Overwrite is allowed, so a leftover copy is replaced, and the caller's package is
            // not opened again after this.
            tempDBPath = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(dbPath) + "_checkTemp.db");
            File.Copy(dbPath, tempDBPath, true);

            // From here on ExecuteDataTable and DecryptDB act on the copy, so decryption rewrites
            // the copy and not the original.
            DBPath = tempDBPath;

            // ysj is treated as a single metadata row: column 0 is WKID, 1 is Encrypted, 2 is pwd.
            // Only the first row is read.
            DataTable ddTable = ExecuteDataTable("SELECT WKID,Encrypted,pwd FROM ysj", null);
            if (ddTable == null || !(ddTable.Rows.Count > 0))
                throw new Exception("db包元数据（YSJ）表为空，无法判断是否加密包！");
            // A DBNull Encrypted becomes an empty string here, so the package is treated as
            // unencrypted; the conversion methods reject that case instead.
            string isEncrypted = ddTable.Rows[0][1].ToString();
            if (isEncrypted == "1")
            {
                // Encrypted equal to "1" requires a stored pwd, because the SM4 key can only be
                // recovered from it.
                if (ddTable.Rows[0][2] is DBNull)
                    throw new Exception("db包元数据（YSJ）表中加密字段（Encrypted）为1，标识是加密包，但Pwd(密码字段)为空！");

                var SM4pwd = ddTable.Rows[0][2].ToString();

                if (string.IsNullOrWhiteSpace(SM2PrivateKey))
                    throw new Exception("db包是加密包，但非对称加密私钥（SM2PrivateKey）参数为空！");

                // pwd holds the SM4 key encrypted with SM2. The caller's private key decrypts it,
                // and the resulting bytes are read as UTF-8 to get the key string for DecryptDB.
                DecryptDB(System.Text.Encoding.UTF8.GetString(Elrozo.Crypto.SM2.Decrypt(SM2PrivateKey, SM4pwd)));
            }

            // Returns tbbsm for each wyrw row whose fwy is not 1. The "is null" test is needed
            // because, in SQL, fwy<>1 alone is not true for NULL. tempDBPath is left pointing at
            // the decrypted copy.
            return ExecuteDataTable("select tbbsm from wyrw where  fwy<>1 or fwy is null", null);
        }

        /// <summary>
        /// 根据提供的db包，解密DB包中的SQLite数据库，转换为矢量数据文件mdb。
        /// </summary>
        /// <param name="dbPath">db包文件/</param>
        /// <param name="SM2PrivateKey">SM2的私钥</param>
        /// <param name="dbKey">SQLite加密数据库密码</param>
        /// <param name="saveMDBPath">矢量数据文件保存路径</param>
        /// <returns>矢量数据文件路径</returns>
        public string DBToSingleMdb(string dbPath, string SM2PrivateKey = "", string dbKey = "", string saveMDBPath = "", double tolerance = 0.0001)
        {
            // Both COM objects are declared outside the try so that the finally block can compact
            // and release whatever was opened, on success or failure.
            IWorkspaceFactory2 workspaceFactory = null;
            IWorkspace workspace = null;
            if (string.IsNullOrWhiteSpace(dbPath))
                throw new Exception("DBPath参数为空，无法转换！");
            // Prepares the folder and the working copy exactly as SJDecryptDB does.
            string tempFolder = Path.Combine(Path.GetDirectoryName(dbPath), "质检文件夹");
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            try
            {
                string[] filePaths = Directory.GetFiles(tempFolder, "*.*");
                if (filePaths != null)
                {
                    foreach (var item in filePaths)
                    {
                        File.Delete(item);
                    }
                }
            }
            catch { }

            string tempPath = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(dbPath) + "_checkTemp.db");
            File.Copy(dbPath, tempPath, true);

            DBPath = tempPath;

            try
            {
                // With no target path, a new mdb named by a GUID without hyphens (32 hex digits)
                // is created in the working folder. The workspace returned by creation is released
                // at once and reopened below. A caller-supplied path is opened as is, so it must
                // already be an mdb the Access factory can open.
                if (string.IsNullOrWhiteSpace(saveMDBPath))
                {
                    saveMDBPath = Path.Combine(tempFolder, Guid.NewGuid().ToString().Replace("-", "") + ".mdb");
                    IWorkspace createdWorkspace = CreateLocalWorkspace(saveMDBPath);
                    if (createdWorkspace != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(createdWorkspace);
                }

                // Tables are listed before ysj is checked, so a package without user tables
                // returns the mdb path without validating ysj or decrypting. sqlite_sequence is
                // SQLite's own table for autoincrement counters.
                DataTable tablenameTable = ExecuteDataTable("SELECT name FROM sqlite_master WHERE type = 'table' and name<>'sqlite_sequence' ORDER BY name;");

                if (tablenameTable == null || !(tablenameTable.Rows.Count > 0))
                    return saveMDBPath;

                DataTable ddTable = ExecuteDataTable("SELECT WKID,Encrypted,pwd FROM ysj", null);
                if (ddTable == null || !(ddTable.Rows.Count > 0))
                    throw new Exception("db包元数据（YSJ）表为空，无法获取矢量化必要的坐标参考WKID！");

                if (ddTable.Rows[0][0] is DBNull)
                    throw new Exception("db包元数据（YSJ）表中WKID坐标参考为空！");

                var wkidStr = ddTable.Rows[0][0].ToString();
                // The WKID must be present, non-blank and not "0". It is later parsed with
                // int.Parse, so a non-numeric value throws there.
                if (string.IsNullOrWhiteSpace(wkidStr) || wkidStr.Equals("0"))
                    throw new Exception("db包元数据（YSJ）表中WKID坐标参考为空！");

                if (ddTable.Rows[0][1] is DBNull)
                {
                    throw new Exception("db包元数据（YSJ）表中是否加密字段（Encrypted）为空！");
                }

                string isEncrypted = ddTable.Rows[0][1].ToString();
                // Decryption here rewrites rows in the copy; the table list read above stays
                // valid.
                if (isEncrypted == "1")
                {
                    if (ddTable.Rows[0][2] is DBNull)
                        throw new Exception("db包元数据（YSJ）表中加密字段（Encrypted）为1，标识是加密包，但Pwd(密码字段)为空！");

                    var SM4pwd = ddTable.Rows[0][2].ToString();

                    if (string.IsNullOrWhiteSpace(SM2PrivateKey))
                        throw new Exception("db包是加密包，但非对称加密私钥（SM2PrivateKey）参数为空！");

                    DecryptDB(System.Text.Encoding.UTF8.GetString(Elrozo.Crypto.SM2.Decrypt(SM2PrivateKey, SM4pwd)));
                }

                workspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                workspace = workspaceFactory.OpenFromFile(saveMDBPath, 0); //Access更新后无法写入数据，只能字段重新打开空间位置workspace

                IProjectedCoordinateSystem projectedCoordinateSystem = GeometryConvertHelper.CreateProjectedCoordinateSystem(int.Parse(wkidStr));

                IFeatureDataset featureDataset = null;
                // OpenFeatureDataset throws when TDBZSJJ is missing, and that is how the code
                // decides to create it. An existing dataset keeps its own spatial reference until
                // the alignment step below.
                try
                {
                    featureDataset = ((IFeatureWorkspace)workspace).OpenFeatureDataset("TDBZSJJ");
                }
                catch
                {
                    featureDataset = CreateFeatureDataset(workspace, "TDBZSJJ", projectedCoordinateSystem);
                }
                // Sets the given tolerance on the coordinate system and re-aligns every feature
                // dataset and feature class in the mdb to it. Running it after dataset creation
                // overrides the default tolerance that CreateFeatureDataset set.
                SetGeoDatasetSpatialReference(workspace, projectedCoordinateSystem, tolerance);

                try
                {
                    // Repeats the GDB_SpatialRefs update that SetGeoDatasetSpatialReference
                    // already ran; here any failure is ignored.
                    workspace.ExecuteSQL(string.Format("UPDATE GDB_SpatialRefs SET XYUnits = 20000 ,XYTolerance = {0}", tolerance));
                }
                catch
                {
                }

                // Every table name is passed on without a row filter.
                // CreateFeatureClassAndImportData imports only the names in its own list and skips
                // all others.
                foreach (DataRow rw in tablenameTable.Rows)
                {
                    CreateFeatureClassAndImportData(featureDataset, rw[0] as string, dbKey);
                }

                return saveMDBPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (workspace != null)
                {
                    try
                    {
                        // Compaction runs whether conversion succeeded or threw. Any failure is
                        // ignored, including a workspace that is not IDatabaseCompact (the null
                        // cast then throws inside the try), so the release below still happens.
                        IDatabaseCompact compact = workspace as IDatabaseCompact;
                        compact.Compact();
                    }
                    catch
                    { }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                }

                if (workspaceFactory != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workspaceFactory);
                }
            }
        }


        /// <summary>
        /// 根据提供的db包，解密DB包中的SQLite数据库，并得到wyrw中每个tbbsm转换成的矢量数据mdb路径。文件命名包含wyrw的tbbsm
        /// </summary>
        /// <param name="dbPath">db包文件</param>
        /// <param name="SM2PrivateKey">SM2的私钥</param>
        /// <param name="dbKey">SQLite加密数据库密码</param>
        /// <param name="saveMDBPath">矢量数据文件路径,每个任务的文件保存到db包目录下的质检文件夹</param>
        /// <param name="tolerance">转换的矢量数据坐标容差</param>
        /// <returns>矢量数据文件路径</returns>
        public List<string> DBToMdb(string dbPath, out string sProcessDataPath, string SM2PrivateKey = "", string dbKey = "", string saveMDBPath = "", double tolerance = 0.0001)
        {
            // Holds one mdb path per selected wyrw task, in the order the query returns the rows.
            List<string> mdbPathList = new List<string>();
            if (string.IsNullOrWhiteSpace(dbPath))
                throw new Exception("DBPath参数为空，无法转换！");

            string tempFolder = Path.Combine(Path.GetDirectoryName(dbPath), "质检文件夹");
            // The process mdb is only named here, as a 14-digit yyyyMMddHHmmss timestamp. The file
            // is created later, by the first DTBDLTBGX import. The name is computed before the
            // folder is cleared, so a leftover file with that name is deleted along with the rest.
            sProcessDataPath = Path.Combine(tempFolder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".mdb");
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            try
            {
                string[] filePaths = Directory.GetFiles(tempFolder, "*.*");
                if (filePaths != null)
                {
                    foreach (var item in filePaths)
                    {
                        File.Delete(item);
                    }
                }
            }
            catch { }

            string tempPath = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(dbPath) + "_checkTemp.db");
            File.Copy(dbPath, tempPath, true);

            DBPath = tempPath;

            // Unlike DBToSingleMdb, ysj is validated and the package decrypted before tables are
            // listed, so a missing or invalid ysj throws even when the package has no other
            // tables.
            DataTable ddTable = ExecuteDataTable("SELECT WKID,Encrypted,pwd FROM ysj", null);
            if (ddTable == null || !(ddTable.Rows.Count > 0))
                throw new Exception("db包元数据（YSJ）表为空，无法获取矢量化必要的坐标参考WKID！");

            if (ddTable.Rows[0][0] is DBNull)
                throw new Exception("db包元数据（YSJ）表中WKID坐标参考为空！");

            var wkidStr = ddTable.Rows[0][0].ToString();
            if (string.IsNullOrWhiteSpace(wkidStr) || wkidStr.Equals("0"))
                throw new Exception("db包元数据（YSJ）表中WKID坐标参考为空！");

            if (ddTable.Rows[0][1] is DBNull)
            {
                throw new Exception("db包元数据（YSJ）表中是否加密字段（Encrypted）为空！");
            }

            string isEncrypted = ddTable.Rows[0][1].ToString();
            if (isEncrypted == "1")
            {
                if (ddTable.Rows[0][2] is DBNull)
                    throw new Exception("db包元数据（YSJ）表中加密字段（Encrypted）为1，标识是加密包，但Pwd(密码字段)为空！");

                var SM4pwd = ddTable.Rows[0][2].ToString();

                if (string.IsNullOrWhiteSpace(SM2PrivateKey))
                    throw new Exception("db包是加密包，但非对称加密私钥（SM2PrivateKey）参数为空！");

                DecryptDB(System.Text.Encoding.UTF8.GetString(Elrozo.Crypto.SM2.Decrypt(SM2PrivateKey, SM4pwd)));
            }

            // The table list is read once and reused for every task.
            DataTable tableNameTable = ExecuteDataTable("SELECT name FROM sqlite_master WHERE type = 'table' and name<>'sqlite_sequence' ORDER BY name;");
            if (tableNameTable == null || tableNameTable.Rows.Count <= 0)
                return mdbPathList;

            // Selects the same tasks as SJDecryptDB.
            DataTable wyrwTable = ExecuteDataTable("select tbbsm from wyrw where  fwy<>1 or fwy is null;");
            if (wyrwTable == null || wyrwTable.Rows.Count <= 0)
                return mdbPathList;

            foreach (DataRow item in wyrwTable.Rows)
            {
                string tbbsm = item["tbbsm"].ToString();
                // Each task gets a fresh "<32 hex>_<tbbsm>.mdb" name, so duplicate tbbsm values
                // still give distinct files.
                saveMDBPath = Path.Combine(tempFolder, Guid.NewGuid().ToString().Replace("-", "") + "_" + tbbsm + ".mdb");

                // Each call creates, fills, compacts and releases its own mdb. Its DTBDLTBGX rows
                // are also added to the shared process mdb.
                string projMDBPath = DBToMdb(dbPath, tbbsm, tempFolder, tableNameTable, wkidStr, SM2PrivateKey, dbKey, saveMDBPath, sProcessDataPath, tolerance);

                mdbPathList.Add(projMDBPath);
            }

            return mdbPathList;
        }
        //生成单图斑建库N图层
        public void CreateProcessData(Dictionary<string, string> dicReferenceData, string sProcessDataPath)
        {
            // This one variable receives each geoprocessing output through ref. Only the object it
            // holds at the end is released in finally.
            IFeatureClass pFeatureClass = null;
            try
            {
                #region 建库N图层

                // Pipeline run inside the process mdb: copy the reference layers in; intersect the
                // task DTBDLTBGX with DLTB into Inter; select from DLTB into JCK_N the features
                // whose bsm appears as bsm_1 in Inter; erase the task polygons from JCK_N into
                // Erase_N; split Erase_N to single parts as N; set attributes; then intersect
                // Inter with LNGD and with PDT. Each step reads the output of an earlier one, so
                // the order matters.
                try
                {
                    //拷贝DLTB,LNGD,PDT层到sProcessData
                    if (!(dicReferenceData.ContainsKey("JCK_DLTB"))) throw new Exception("未检测到参考数据，基础库DLTB");
                    string dltbWordPath = dicReferenceData["JCK_DLTB"];

                    if (!(dicReferenceData.ContainsKey("PDT"))) throw new Exception("未检测到参考数据，坡度图");
                    string pdtWorkspace = dicReferenceData["PDT"];

                    if (!(dicReferenceData.ContainsKey("LNGD"))) throw new Exception("未检测到参考数据，历年耕地");
                    string lngdWorkspace = dicReferenceData["LNGD"];

                    // These copies sit next to the DTBDLTBGX table that the conversion put into
                    // the process mdb, which the intersection reads.
                    GeoprocessorHelper.FeatureClassToFeatureClass(dltbWordPath, sProcessDataPath, "DLTB", ref pFeatureClass, false);
                    GeoprocessorHelper.FeatureClassToFeatureClass(lngdWorkspace, sProcessDataPath, "LNGD", ref pFeatureClass, false);
                    GeoprocessorHelper.FeatureClassToFeatureClass(pdtWorkspace, sProcessDataPath, "PDT", ref pFeatureClass, false);

                    //相交
                    GeoprocessorHelper.IntersectAnalysis(new List<string> { sProcessDataPath + "\\DTBDLTBGX", sProcessDataPath + "\\DLTB" }, sProcessDataPath + "\\Inter", ref pFeatureClass, false);

                    // 选择
                    GeoprocessorHelper.SelectAnalysis(sProcessDataPath + "\\DLTB", sProcessDataPath + "\\JCK_N", "bsm in (select bsm_1 from Inter)", ref pFeatureClass, false);

                    //擦除
                    GeoprocessorHelper.EraseAnalysis(sProcessDataPath + "\\JCK_N", sProcessDataPath + "\\DTBDLTBGX", sProcessDataPath + "\\Erase_N", ref pFeatureClass, false);

                    //多部件转单部件
                    GeoprocessorHelper.MultipartToSinglepart(sProcessDataPath + "\\Erase_N", sProcessDataPath + "\\N", ref pFeatureClass, true);

                    //N面要素字段属性
                    GenerateAttributeHelper.CheckExtFiled(pFeatureClass);
                    // The same pair of attribute helpers, in the same order, is applied to
                    // dtbdltbgx in CreateFeatureClassAndImportData.
                    GenerateAttributeHelper.SetFeatureAttribute(pFeatureClass);

                    // 相交LNGD
                    GeoprocessorHelper.IntersectAnalysis(new List<string> { sProcessDataPath + "\\Inter", sProcessDataPath + "\\LNGD" }, sProcessDataPath + "\\LNGD_R", ref pFeatureClass, false);

                    // 相交PDT
                    GeoprocessorHelper.IntersectAnalysis(new List<string> { sProcessDataPath + "\\Inter", sProcessDataPath + "\\PDT" }, sProcessDataPath + "\\HFSX_R", ref pFeatureClass, false);
                }
                catch (Exception ex)
                {
                    // Any step's failure is rewrapped with a prefix that keeps only its message,
                    // not the inner exception.
                    throw new Exception("生成单图斑建库N图层异常：" + ex.Message);
                }
                #endregion
            }
            finally
            {
                if (pFeatureClass != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureClass);
                }
            }
        }


        /// <summary>
        /// Builds one task's mdb. The dataset setup matches DBToSingleMdb, but each table's rows
        /// are limited to those linked to tbbsm. hasTable is the table list the caller read once,
        /// and wkidStr has already been validated by the caller.
        /// </summary>
        private string DBToMdb(string dbPath, string tbbsm, string tempFolder, DataTable hasTable, string wkidStr, string SM2PrivateKey = "", string dbKey = "", string saveMDBPath = "", string sProcessDataPath = "", double tolerance = 0.0001)
        {
            IWorkspaceFactory2 workspaceFactory = null;
            IWorkspace workspace = null;
            try
            {
                // Creates the file, releases the workspace that creation returns, and then reopens
                // the file through a new factory below.
                IWorkspace createdWorkspace = CreateLocalWorkspace(saveMDBPath);
                if (createdWorkspace != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(createdWorkspace);

                workspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                workspace = workspaceFactory.OpenFromFile(saveMDBPath, 0); //Access更新后无法写入数据，只能字段重新打开空间位置workspace

                IProjectedCoordinateSystem projectedCoordinateSystem = GeometryConvertHelper.CreateProjectedCoordinateSystem(int.Parse(wkidStr));

                IFeatureDataset featureDataset = null;
                try
                {
                    featureDataset = ((IFeatureWorkspace)workspace).OpenFeatureDataset("TDBZSJJ");
                }
                catch
                {
                    featureDataset = CreateFeatureDataset(workspace, "TDBZSJJ", projectedCoordinateSystem);
                }

                SetGeoDatasetSpatialReference(workspace, projectedCoordinateSystem, tolerance);
                try
                {
                    workspace.ExecuteSQL(string.Format("UPDATE GDB_SpatialRefs SET XYUnits = 20000 ,XYTolerance = {0}", tolerance));
                }
                catch
                {

                }

                // Single quotes are doubled for the SQL literal. Example: tbbsm ab'c gives where
                // tbbsm='ab''c'.
                string safeTbbsm = tbbsm.Replace("'", "''");
                foreach (DataRow rw in hasTable.Rows)
                {
                    // Upper-casing makes the switch match any case, while the original name from
                    // sqlite_master is what gets passed on.
                    string tableName = rw[0].ToString().ToUpper();
                    string whereSql = "";
                    switch (tableName)
                    {
                        // These tables carry tbbsm themselves and are filtered on it directly.
                        case "DTBDLTBGX":
                        case "GJFKJG":
                        case "LABEL":
                        case "NYYSRESULT":
                        case "RETURNCOMMENTS":
                        case "SJSHBZ":
                        case "WYSKETCH":
                        case "DTBDLTBGXGC":
                        case "WYRW":
                            whereSql = " where tbbsm='" + safeTbbsm + "'";
                            break;
                        // WYHCCG and WYHCFJ are filtered on hcrwbsm and hcjlbsm, each compared
                        // with the task's tbbsm.
                        case "WYHCCG":
                            whereSql = " where hcrwbsm='" + safeTbbsm + "'";
                            break;
                        case "WYHCFJ":
                            whereSql = " where hcjlbsm='" + safeTbbsm + "'";
                            break;
                        // FJGX and the group below are linked indirectly. The subquery runs in the
                        // SQLite copy and finds the DTBDLTBGX bsm values for this tbbsm; FJGX
                        // matches them on its tbbsm column, the others on bsm.
                        case "FJGX":
                            whereSql = " where tbbsm in (select bsm from DTBDLTBGX where tbbsm ='" + safeTbbsm + "')";
                            break;
                        case "DTBCCWJQGX":
                        case "DTBCZCDYDGX":
                        case "DTBGFBQGX":
                        case "DTBLMFWGX":
                        case "DTBLSYDGX":
                        case "DTBTTQGX":
                        case "PZWJ":
                            whereSql = " where bsm in (select bsm from DTBDLTBGX where tbbsm ='" + safeTbbsm + "')";
                            break;
                        // Any other table, such as ysj, gets no filter and is copied whole,
                        // provided CreateFeatureClassAndImportData accepts its name.
                        default:
                            break;
                    }

                    CreateFeatureClassAndImportData(featureDataset, rw[0] as string, dbKey, whereSql, sProcessDataPath);
                }

                return saveMDBPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (workspace != null)
                {
                    try
                    {
                        IDatabaseCompact compact = workspace as IDatabaseCompact;
                        compact.Compact();
                    }
                    catch
                    { }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                }

                if (workspaceFactory != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workspaceFactory);
                }
            }
        }


        /// <summary>
        /// sm4PrivateKey is the SM4 key recovered through SM2. Callers pass only that argument, so
        /// dbKey stays empty and connections open without SetPassword.
        /// </summary>
        private void DecryptDB(string sm4PrivateKey, string dbKey="")
        {
            try
            {
                // Only these three tables are decrypted; SQLite matches table names regardless of
                // case. A missing table makes ExecuteDataTable throw, which aborts the whole
                // decryption with the prefix below.
                var tableNames = new List<string> { "dtbdltbgx", "wyrw", "DTBDLTBGXGC" };
                tableNames.ForEach(item =>
                {
                    var tbdtTable = ExecuteDataTable($"select bsm,egeometry from {item}",null, dbKey);
                    // The return leaves only this lambda call, so an empty table is skipped and
                    // the remaining tables are still processed.
                    if (tbdtTable == null || !(tbdtTable.Rows.Count > 0))
                        return;

                    // Placeholders: {0} is the geometry text, {1} the bsm and {2} the table name.
                    var sqltemple = "update {2} set egeometry='{0}' where bsm='{1}'";

                    foreach (DataRow rowitem in tbdtTable.Rows)
                    {
                        string geometryStr = rowitem["egeometry"] as string;
                        // When SM4 decryption fails, the stored text is tried as polygon JSON. If
                        // it parses, the original text is kept as already plain; if not, the
                        // decryption error is rethrown. Rows that are already plaintext therefore
                        // pass through unchanged.
                        try
                        {
                            geometryStr = SM4Decrypt(geometryStr, sm4PrivateKey);
                        }
                        catch (Exception ex1)
                        {
                            try
                            {
                                var geo = GeometryConvertHelper.ConverJsonToIGeoemtry(geometryStr, esriGeometryType.esriGeometryPolygon, 4490);//判断数据是否为未加密
                            }
                            catch
                            {
                                throw ex1;
                            }
                        }

                        // Quotes are doubled in both values. A null geometry string formats as
                        // empty, so egeometry becomes ''. Every row update opens its own
                        // connection.
                        ExecuteSQL(string.Format(sqltemple, geometryStr?.Replace("'", "''"), rowitem["bsm"].ToString().Replace("'", "''"), item),dbKey);

                    }


                });

                // Runs only after all three tables succeed. Clearing the flag and pwd makes later
                // reads of the copy see an unencrypted package.
                ExecuteSQL("update ysj set Encrypted=0,pwd=null", dbKey);
            }
            catch (Exception ex)
            {
                // Every failure, including a missing table, surfaces with this prefix and only the
                // original message.
                throw new Exception("解密任务包异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Copies one SQLite table into the workspace of featureDataset: read the rows, derive
        /// fields, create or empty the target, insert the rows. sProcessDataPath matters only for
        /// dtbdltbgx.
        /// </summary>
        private void CreateFeatureClassAndImportData(IFeatureDataset featureDataset, string tableName, string dbKey="",string whereSql="", string sProcessDataPath = "")
        {
            ITable outTable = null;
            try
            {
                // whereSql is appended after a space and may be empty, in which case all rows are
                // read.
                DataTable dataTable = ExecuteDataTable("select * from " + tableName + " " + whereSql, null, dbKey);
                // A table with zero rows still continues, so an empty source still produces an
                // empty target table.
                if (dataTable == null)
                {
                    return;
                }


                // The fields follow the SQLite columns; CreateMainField appends OBJECTID (and
                // SHAPE) after them.
                IFields fields = GetFieldsByDataTable(dataTable);

                // Names are compared in lower case. Any name not listed returns here, before a
                // target is created or any rows are read into the mdb.
                switch (tableName.ToLower())
                {
                    case "ysj":
                    case "dtbdltbgxgc":
                    case "nyysresult":
                    case "dtbccwjqgx":
                    case "dtbczcdydgx":
                    case "dtblsydgx":
                    case "dtbgfbqgx":
                    case "dtblmfwgx":
                    case "dtbttqgx":
                    case "returncomments":
                    case "wyhccg":
                    case "wyhcfj":
                    case "fjgx":
                        // Attribute-only tables get just OBJECTID added and become plain tables.
                        CreateMainField(fields as IFieldsEdit, null, esriGeometryType.esriGeometryNull);
                        try
                        {
                            // An existing table is emptied (a null filter deletes every row)
                            // rather than recreated, so it keeps its existing schema and the new
                            // fields are not applied. OpenTable throws when the table is absent,
                            // and creation happens in the catch.
                            outTable = (featureDataset.Workspace as IFeatureWorkspace).OpenTable(tableName);
                            outTable.DeleteSearchedRows(null);
                        }
                        catch
                        {
                            outTable = (featureDataset.Workspace as IFeatureWorkspace).CreateTable(tableName, fields, null, null, "");
                        }
                        break;
                    case "dtbdltbgx":
                    case "wyrw":
                        // dtbdltbgx and wyrw become polygon feature classes in the spatial
                        // reference of TDBZSJJ.
                        CreateMainField(fields as IFieldsEdit, (featureDataset as IGeoDataset).SpatialReference, esriGeometryType.esriGeometryPolygon);
                        try
                        {
                            outTable = (featureDataset.Workspace as IFeatureWorkspace).OpenTable(tableName);
                            outTable.DeleteSearchedRows(null);
                        }
                        catch
                        {
                            // The shape field is named "Shape", which is the name
                            // DataTableImportToMDB looks up.
                            outTable = featureDataset.CreateFeatureClass(tableName, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "") as ITable;
                        }
                        break;
                    default:
                        return;
                }

                DataTableImportToMDB(dataTable, outTable);

                // Only for dtbdltbgx: derive attributes on the imported features, then forward the
                // rows to the process mdb.
                if (outTable != null && tableName.Equals("dtbdltbgx", StringComparison.CurrentCultureIgnoreCase))
                {
                    //N面要素字段属性
                    GenerateAttributeHelper.CheckExtFiled(outTable as IFeatureClass);
                    GenerateAttributeHelper.SetFeatureAttribute(outTable as IFeatureClass);

                    //将DTBDLTBGX数据拷贝到过程数据库
                    if (System.IO.File.Exists(sProcessDataPath))
                    {
                        IWorkspaceFactory2 workspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                        IWorkspace workspace = workspaceFactory.OpenFromFile(sProcessDataPath, 0);
                        ITable dtbdltbgx = (workspace as IFeatureWorkspace).OpenTable("DTBDLTBGX");

                        DataTableImportToMDB(dataTable, dtbdltbgx);

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(dtbdltbgx);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(workspaceFactory);
                    }
                    else if (!string.IsNullOrEmpty(sProcessDataPath))
                        System.IO.File.Copy(featureDataset.Workspace.PathName, sProcessDataPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (outTable != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(outTable);
                }
            }
        }

        /// <summary>
        /// Inserts every DataTable row through a buffered insert cursor, filling fields whose names
        /// match columns, and flushes once at the end.
        /// </summary>
        private void DataTableImportToMDB(DataTable dataTable, ITable table)
        {
            ICursor cursor = null;
            try
            {
                // true turns on insert buffering, so rows are only certain to be written after the
                // Flush below.
                cursor = table.Insert(true);
                IRowBuffer rowBuffer = table.CreateRowBuffer();
                // Plain tables have no Shape field and get -1, which disables all geometry
                // handling below.
                var shapeIndex = table.FindField("Shape"); //要素

                foreach (DataRow rw in dataTable.Rows)
                {
                    //行缓冲重复使用，先清空上一行的图形
                    if (shapeIndex > -1)
                        rowBuffer.set_Value(shapeIndex, DBNull.Value);
                    foreach (DataColumn col in dataTable.Columns)
                    {
                        // Columns with no matching field are ignored.
                        int fielpostion = table.FindField(col.ColumnName);
                        if (fielpostion > -1)
                        {
                            rowBuffer.set_Value(fielpostion, rw[col.ColumnName]);
                        }
                        // A column whose name ends in "geometry" (for example egeometry) and holds
                        // non-blank text is parsed into a shape. Its text is also stored if a
                        // field with that name exists.
                        if (col.ColumnName.EndsWith("geometry", StringComparison.CurrentCultureIgnoreCase) && shapeIndex > -1 && !string.IsNullOrWhiteSpace(rw[col.ColumnName] as string))
                        {
                            //改变坐标系
                            IGeometry geometry = null;
                            IFeatureClass featureClass = table as IFeatureClass;
                            if (featureClass != null)
                            {
                                // Only point, polyline and polygon classes get a shape; any other
                                // type leaves Shape null.
                                switch (featureClass.ShapeType)
                                {
                                    case esriGeometryType.esriGeometryPoint:
                                        // The JSON is parsed with WKID 4490 as its input
                                        // reference, and then projected below.
                                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(rw[col.ColumnName] as string, esriGeometryType.esriGeometryPoint, 4490);
                                        break;
                                    case esriGeometryType.esriGeometryPolyline:
                                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(rw[col.ColumnName] as string, esriGeometryType.esriGeometryPolyline, 4490);
                                        break;
                                    case esriGeometryType.esriGeometryPolygon:
                                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(rw[col.ColumnName] as string, esriGeometryType.esriGeometryPolygon, 4490);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (geometry != null)
                            {
                                // Projects into the table's spatial reference, which is the ysj
                                // WKID set on TDBZSJJ.
                                geometry.Project((table as IGeoDataset).SpatialReference);
                                rowBuffer.set_Value(shapeIndex, geometry);
                            }
                        }
                    }
                    // A row with blank geometry is still inserted, with Shape null.
                    cursor.InsertRow(rowBuffer);
                }
                cursor.Flush();
            }
            catch (Exception ex)
            {
                throw ex;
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
        /// Creates a feature dataset whose spatial reference keeps the workspace's high-precision
        /// setting, with a domain, resolution and tolerance derived from that reference.
        /// </summary>
        public static IFeatureDataset CreateFeatureDataset(IWorkspace workspace, string datasetName, IProjectedCoordinateSystem spatialReference)
        {
            try
            {
                IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)workspace;

                // Respect the high-precision property of the workspace.
                bool useHighPrecision = false;
                IWorkspaceProperties workspaceProperties = (IWorkspaceProperties)workspace;
                IWorkspaceProperty hiPrecisionProperty = workspaceProperties.get_Property(esriWorkspacePropertyGroupType.esriWorkspacePropertyGroup, 10);
                // The property is read only when the workspace supports it; otherwise low
                // precision is used.
                if (hiPrecisionProperty.IsSupported)
                {
                    useHighPrecision = Convert.ToBoolean(hiPrecisionProperty.PropertyValue);
                }

                // These casts change the caller's coordinate system object, which DBToSingleMdb
                // and DBToMdb then also pass to SetGeoDatasetSpatialReference.
                IControlPrecision2 pControlPrecision2 = (IControlPrecision2)spatialReference;
                pControlPrecision2.IsHighPrecision = useHighPrecision;

                ISpatialReferenceResolution pSpatialReferenceResolution = (ISpatialReferenceResolution)spatialReference;
                // Order matters: the XY domain comes from the horizon first, then default
                // resolution, then default tolerance. Callers override the tolerance afterwards.
                pSpatialReferenceResolution.ConstructFromHorizon();
                pSpatialReferenceResolution.SetDefaultXYResolution();

                ISpatialReferenceTolerance pSpatialReferenceTolerance = (ISpatialReferenceTolerance)spatialReference;
                pSpatialReferenceTolerance.SetDefaultXYTolerance();

                IFeatureDataset featDs = pFeatureWorkspace.CreateFeatureDataset(datasetName, (ISpatialReference)spatialReference);
                return featDs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds one field per DataTable column, in column order, to use as the schema of the
        /// target table.
        /// </summary>
        private IFields GetFieldsByDataTable(DataTable dataTable)
        {
            try
            {
                IFields orgfields = new FieldsClass();
                IFieldsEdit fieldsEdit = (IFieldsEdit)orgfields;
                foreach (DataColumn col in dataTable.Columns)
                {
                    IField field = new FieldClass();
                    IFieldEdit fieldEdit = (IFieldEdit)field;
                    // DataColumn.Caption defaults to the column name, so the alias normally equals
                    // the name.
                    if (!string.IsNullOrWhiteSpace(col.Caption))
                    {
                        fieldEdit.AliasName_2 = col.Caption;
                    }
                    // Only string, integer, floating and date types map directly. Anything else
                    // becomes a string field; for example, a long or bool column is created as
                    // text.
                    if (col.DataType == typeof(string))
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    }
                    else if (col.DataType == typeof(int) || col.DataType == typeof(int?))
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                    }
                    else if (col.DataType == typeof(Single) || col.DataType == typeof(float) || col.DataType == typeof(double) || col.DataType == typeof(double?) || col.DataType == typeof(decimal) || col.DataType == typeof(decimal?))
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    }
                    else if (col.DataType == typeof(DateTime) || col.DataType == typeof(DateTime?))
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                    }
                    else
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    }
                    fieldEdit.Name_2 = col.ColumnName;
                    // A DBNull column default becomes an explicit DBNull field default.
                    if (!(col.DefaultValue is DBNull))
                    {
                        fieldEdit.DefaultValue_2 = col.DefaultValue;
                    }
                    else
                    {
                        fieldEdit.DefaultValue_2 = DBNull.Value;
                    }
                    fieldEdit.IsNullable_2 = col.AllowDBNull;
                    // Length is set only for columns ending in "geometry" and for bz, CHECK_CODE
                    // and POINTS_JSON, taken from col.MaxLength. Other string fields keep the
                    // field object's default length.
                    if (col.ColumnName.ToLower().EndsWith("geometry") || col.ColumnName.ToLower().Equals("bz") || col.ColumnName.ToUpper().Equals("CHECK_CODE") || col.ColumnName.ToUpper().Equals("POINTS_JSON"))
                    {
                        fieldEdit.Length_2 = col.MaxLength;
                    }

                    fieldsEdit.AddField(field);
                }
                return orgfields;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends OBJECTID, plus a SHAPE field when a geometry type other than Null is given,
        /// using that type and the given spatial reference. Both are added after the data columns.
        /// </summary>
        private static void CreateMainField(IFieldsEdit pFieldsEdit, ISpatialReference pSpatialReference, esriGeometryType pGeometryType = esriGeometryType.esriGeometryNull)
        {
            IField pField = new FieldClass();
            IFieldEdit pFieldEdit = pField as IFieldEdit;

            pFieldEdit.Name_2 = "OBJECTID";
            pFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
            pFieldsEdit.AddField(pField);
            if (pGeometryType == esriGeometryType.esriGeometryNull)
            {
            }
            else
            {
                pField = new FieldClass();
                pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = "SHAPE";
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                IGeometryDef pGeometryDef = new GeometryDefClass();
                IGeometryDefEdit pGeometryDefEdit = pGeometryDef as IGeometryDefEdit;
                pGeometryDefEdit.GeometryType_2 = pGeometryType;
                pGeometryDefEdit.SpatialReference_2 = pSpatialReference;
                pFieldEdit.GeometryDef_2 = pGeometryDef;
                pFieldsEdit.AddField(pField);
            }
        }

        /// <summary>
        /// Runs a query on a fresh connection to DBPath; the data adapter opens and closes the
        /// connection itself.
        /// </summary>
        private System.Data.DataTable ExecuteDataTable(string sql, System.Data.SQLite.SQLiteParameter[] parameters = null, string keyCode = "")
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + DBPath))
                {
                    using (var command = new System.Data.SQLite.SQLiteCommand(sql, connection))
                    {
                        if (parameters != null)
                        {
                            command.Parameters.AddRange(parameters);
                        }

                        System.Data.SQLite.SQLiteDataAdapter sqliteDataAdapter = new System.Data.SQLite.SQLiteDataAdapter(command);
                        System.Data.DataTable dataTable = new System.Data.DataTable();
                        try
                        {
                            // The first Fill is tried without a password. On any error, if keyCode
                            // is non-blank, the password is set and Fill is retried; with a blank
                            // keyCode the retry repeats the same attempt. A second failure goes to
                            // the outer catch.
                            sqliteDataAdapter.Fill(dataTable);
                        }
                        catch 
                        {
                            if (!string.IsNullOrWhiteSpace(keyCode))
                                connection.SetPassword(keyCode);
                            sqliteDataAdapter.Fill(dataTable);
                        }

                        return dataTable;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures come back with this prefix and only the original message.
                throw new Exception("无法数据包：" + ex.Message);
            }
        }

        /// <summary>
        /// Runs one statement on its own connection. Errors propagate, so whenever it returns, the
        /// result is true.
        /// </summary>
        private bool ExecuteSQL(string sql, string keyCode)
        {
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + DBPath))
            {
                // The password is set before Open, since SQLite needs the key before the
                // connection reads the file.
                if (!string.IsNullOrWhiteSpace(keyCode))
                {
                    conn.SetPassword(keyCode);
                }
                conn.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
                {
                    try
                    {
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                conn.Close();
            }
            return true;
        }

        private void SetGeoDatasetSpatialReference(IWorkspace pWS, ISpatialReference pSR, double pTolerance)
        {
            try
            {
                if (pSR != null)
                {
                    // The same tolerance is written to XY, Z and M on the caller's object.
                    ISpatialReferenceTolerance pSRTolerance = pSR as ISpatialReferenceTolerance;
                    if (pSRTolerance != null)
                    {
                        pSRTolerance.XYTolerance = pTolerance;
                        pSRTolerance.ZTolerance = pTolerance;
                        pSRTolerance.MTolerance = pTolerance;
                    }
                }

                // Feature datasets first, then the feature classes returned for the workspace. ==
                // compares object references, so an equivalent but distinct spatial reference
                // still triggers AlterSpatialReference.
                IEnumDataset pEnumDataset = pWS.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                IDataset pCurData = null;

                if (pEnumDataset != null)
                {
                    while ((pCurData = pEnumDataset.Next()) != null)
                    {
                        if (pCurData is IGeoDataset && !((pCurData as IGeoDataset).SpatialReference == pSR))
                            (pCurData as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                    }
                }

                pEnumDataset = pWS.get_Datasets(esriDatasetType.esriDTFeatureClass);
                // A null enumeration returns here, and the GDB_SpatialRefs update below is then
                // skipped.
                if (pEnumDataset == null)
                {
                    return;
                }
                while ((pCurData = pEnumDataset.Next()) != null)
                {
                    if (pCurData is IGeoDataset && !((pCurData as IGeoDataset).SpatialReference == pSR))
                        (pCurData as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                }

                try
                {
                    // Writes the tolerance directly into every row of the GDB_SpatialRefs system
                    // table. A failure here is wrapped with its own prefix.
                    pWS.ExecuteSQL(string.Format("UPDATE GDB_SpatialRefs SET XYUnits = 20000 ,XYTolerance = {0}", pTolerance));
                }
                catch (Exception ex)
                {
                    throw new Exception("设置坐标参考坐标精度和容差异常：" + ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Picks the factory from the file extension, ignoring case. Any other extension gives
        /// null, and the callers only release a non-null result.
        /// </summary>
        private static IWorkspace CreateLocalWorkspace(string pPath)
        {
            switch (Path.GetExtension(pPath).ToLower())
            {
                case ".gdb":
                    return CreateWorkspace<FileGDBWorkspaceFactoryClass>(pPath);
                case ".mdb":
                    return CreateWorkspace<AccessWorkspaceFactoryClass>(pPath);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 创建个人geodatabse，根据T值来定，如果T是AccessWorkspaceFactory，则创建个人数据库，如果是FileGDBWorkspaceFactory，则创建文件数据库。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pPath"></param>
        /// <returns></returns>
        private static IWorkspace CreateWorkspace<T>(string pPath) where T : IWorkspaceFactory, new()
        {
            // A null or empty path returns null without touching the factory.
            if (string.IsNullOrEmpty(pPath))
            {
                return null;
            }
            try
            {
                // The factory takes a parent folder and a file name. Example: "dir/x.mdb" gives
                // "dir" and "x.mdb".
                string pFileName = System.IO.Path.GetDirectoryName(pPath);
                string pFile = System.IO.Path.GetFileName(pPath);
                IWorkspaceName workspaceName = new T().Create(pFileName, pFile, null, 0);
                if (workspaceName == null)
                {
                    return null;
                }
                // The created name is opened immediately, so callers receive a live workspace that
                // they must release.
                return ((IName)workspaceName).Open() as IWorkspace;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Decrypts hex-encoded ciphertext with SM4 in ECB mode, using the given key. Errors
        /// propagate to DecryptDB, which then tests the value as plain JSON.
        /// </summary>
        private static string SM4Decrypt(string txtWord, string key)
        {
            try
            {
                var shaUtil = new Elrozo.Crypto.SM4();
                shaUtil.secretKey = key;
                shaUtil.hexString = true;
                var decryStr = shaUtil.DecryptECB(txtWord);
                return decryStr;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
