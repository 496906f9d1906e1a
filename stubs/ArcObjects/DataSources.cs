// Stand-in for ArcObjects' workspace factories (ESRI.ArcGIS.DataSourcesGDB, ESRI.ArcGIS.DataSourcesFile).
// Access (.mdb): one SQLite file at that path. File GDB (.gdb): a folder holding one SQLite file (gdb.sqlite).
// SQLite: the SQLite file. Shapefile: a folder of .shp/.dbf/.prj (Shapefile.cs). The workspaces are in Workspace.cs.
// SDE needs an enterprise geodatabase server and CAD a DWG/DXF reader, neither of which is here: they throw a
// COMException that says so. Open reads the DATABASE property; every Open fails when the data is missing.
using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public abstract class WorkspaceFactoryBase : IWorkspaceFactory2
    {
        public abstract IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);

        public virtual IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            string path = connectionProperties?.GetProperty("DATABASE") as string;
            if (string.IsNullOrWhiteSpace(path)) throw Gdb.Error(GetType().Name + ": the connection properties name no DATABASE.");
            return OpenFromFile(path, hWnd);
        }

        public abstract IWorkspace OpenFromFile(string fileName, int hWnd);

        public virtual IPropertySet ReadConnectionPropertiesFromFile(string fileName) => throw Gdb.Error(GetType().Name + " has no connection files.");

        protected static string WithExtension(string parentDirectory, string name, string extension)
        {
            string path = Path.Combine(parentDirectory ?? "", name);
            return Path.HasExtension(path) ? path : path + extension;
        }

        protected static Exception Missing(string what, string path) => Gdb.Error("Cannot open the " + what + " '" + path + "': it does not exist.");
    }

    public interface AccessWorkspaceFactory : IWorkspaceFactory2 { }
    public interface FileGDBWorkspaceFactory : IWorkspaceFactory2 { }

    /// <summary>Access personal geodatabase (.mdb), kept as one SQLite file at that path.</summary>
    public class AccessWorkspaceFactoryClass : WorkspaceFactoryBase, AccessWorkspaceFactory
    {
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            string path = WithExtension(parentDirectory, name, ".mdb");
            SqliteWorkspace.CreateFile(path);
            return new WorkspaceName(this, path);
        }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!File.Exists(fileName)) throw Missing("personal geodatabase", fileName);
            return new SqliteWorkspace(fileName, fileName, this) { ShapeMeasures = true };
        }
    }

    /// <summary>File geodatabase (.gdb folder) holding one SQLite file.</summary>
    public class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase, FileGDBWorkspaceFactory
    {
        internal const string FileName = "gdb.sqlite";

        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            string path = WithExtension(parentDirectory, name, ".gdb");
            if (Directory.Exists(path) || File.Exists(path)) throw Gdb.Error("Cannot create the file geodatabase '" + path + "': it already exists.");
            Directory.CreateDirectory(path);
            SqliteWorkspace.CreateFile(Path.Combine(path, FileName));
            return new WorkspaceName(this, path);
        }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            string file = Path.Combine(fileName, FileName);
            if (!File.Exists(file)) throw Missing("file geodatabase", fileName);
            return new SqliteWorkspace(file, fileName, this) { ShapeMeasures = true };
        }
    }

    /// <summary>SQLite database file.</summary>
    public class SqlWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            string path = WithExtension(parentDirectory, name, ".sqlite");
            SqliteWorkspace.CreateFile(path);
            return new WorkspaceName(this, path);
        }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!File.Exists(fileName)) throw Missing("SQLite database", fileName);
            return new SqliteWorkspace(fileName, fileName, this);
        }
    }

    /// <summary>Enterprise geodatabase (ArcSDE): needs a database server, which is not here.</summary>
    public class SdeWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        private static Exception NoServer() => Gdb.Error("SDE workspaces need an ArcSDE / enterprise geodatabase server connection, which is not available here.");
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => throw NoServer();
        public override IWorkspace Open(IPropertySet connectionProperties, int hWnd) => throw NoServer();
        public override IWorkspace OpenFromFile(string fileName, int hWnd) => throw NoServer();
        public override IPropertySet ReadConnectionPropertiesFromFile(string fileName) => throw NoServer();
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    using ESRI.ArcGIS.DataSourcesGDB;

    /// <summary>A folder of shapefiles.</summary>
    public class ShapefileWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            string path = Path.Combine(parentDirectory ?? "", name);
            Directory.CreateDirectory(path);
            return new WorkspaceName(this, path);
        }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!Directory.Exists(fileName)) throw Missing("shapefile folder", fileName);
            return new ShapefileWorkspace(fileName, this);
        }
    }

    /// <summary>CAD drawings (DWG/DXF): need a CAD reader, which is not here.</summary>
    public class CadWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        private static Exception NoReader() => Gdb.Error("CAD workspaces need a DWG/DXF reader, which is not available here.");
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => throw NoReader();
        public override IWorkspace OpenFromFile(string fileName, int hWnd) => throw NoReader();
    }
}
