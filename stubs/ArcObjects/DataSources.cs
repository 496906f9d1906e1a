// Stand-in for ArcObjects' workspace factories (ESRI.ArcGIS.DataSourcesGDB, ESRI.ArcGIS.DataSourcesFile).
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public abstract class WorkspaceFactoryBase : IWorkspaceFactory2
    {
        public virtual IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => throw new NotSupportedException(GetType().Name + ".Create");
        public virtual IWorkspace Open(IPropertySet connectionProperties, int hWnd) => throw new NotSupportedException(GetType().Name + ".Open");
        public virtual IWorkspace OpenFromFile(string fileName, int hWnd) => throw new NotSupportedException(GetType().Name + ".OpenFromFile");
        public virtual IPropertySet ReadConnectionPropertiesFromFile(string fileName) => throw new NotSupportedException(GetType().Name + ".ReadConnectionPropertiesFromFile");
    }

    public interface AccessWorkspaceFactory : IWorkspaceFactory2 { }
    public interface FileGDBWorkspaceFactory : IWorkspaceFactory2 { }
    public class AccessWorkspaceFactoryClass : WorkspaceFactoryBase, AccessWorkspaceFactory { }
    public class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase, FileGDBWorkspaceFactory { }
    public class SqlWorkspaceFactoryClass : WorkspaceFactoryBase { }
    public class SdeWorkspaceFactoryClass : WorkspaceFactoryBase { }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : ESRI.ArcGIS.DataSourcesGDB.WorkspaceFactoryBase { }
    public class CadWorkspaceFactoryClass : ESRI.ArcGIS.DataSourcesGDB.WorkspaceFactoryBase { }
}
