// Stand-in for ArcObjects' geoprocessing (ESRI.ArcGIS.Geoprocessor, Geoprocessing and the AnalysisTools,
// DataManagementTools and ConversionTools tool classes): the tools hold their parameters; the Geoprocessor runs them
// (GpTools.cs) over the stored classes of the geodatabase stand-in. A tool that fails makes Execute throw a
// COMException, as ArcObjects does, and leaves its error in the messages. A result's return value and output 0 are
// the catalog path of the output, which Open and DecodeFeatureLayer open again.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public enum esriJobStatus { esriJobNew, esriJobSubmitted, esriJobExecuting, esriJobSucceeded, esriJobFailed }

    public interface IGeoProcessorResult
    {
        esriJobStatus Status { get; }
        object ReturnValue { get; }
        object GetOutput(int index);
    }

    public interface IGPUtilities { void DecodeFeatureLayer(object value, out IFeatureClass featureClass, out IQueryFilter queryFilter); }

    public class GPUtilitiesClass : IGPUtilities
    {
        public void DecodeFeatureLayer(object value, out IFeatureClass featureClass, out IQueryFilter queryFilter)
        {
            featureClass = GpData.Open(value) as IFeatureClass ?? throw new COMException("'" + value + "' is not a feature class.", unchecked((int)0x80004005));
            queryFilter = null;
        }
    }

    internal sealed class GeoProcessorResult : IGeoProcessorResult
    {
        private readonly string output;
        public GeoProcessorResult(string output) { this.output = output; }
        public esriJobStatus Status => esriJobStatus.esriJobSucceeded;
        public object ReturnValue => output;
        /// <summary>
        /// ArcObjects gives an IGPValue for an output. Here output 0 is the catalog path string
        /// itself, and any other index throws.
        /// </summary>
        public object GetOutput(int index) => index == 0 ? output : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public interface IGpValueTableObject
    {
        void SetColumns(int count);
        int AddRow(ref object row);
    }

    public class GpValueTableObjectClass : IGpValueTableObject
    {
        public int Columns { get; private set; }
        public List<object> Rows { get; } = new List<object>();
        public void SetColumns(int count) { Columns = count; }
        public int AddRow(ref object row) { Rows.Add(row); return Rows.Count - 1; }
    }
}

namespace ESRI.ArcGIS.Geoprocessor
{
    /// <summary>A geoprocessing tool: its name and the parameters the caller set.</summary>
    public interface IGPProcess { string ToolName { get; } }

    public class Geoprocessor
    {
        private readonly List<string> messages = new List<string>();
        public bool OverwriteOutput { get; set; }
        public int MessageCount => messages.Count;
        public string GetMessage(int index) => messages[index];
        /// <summary>
        /// The severity argument is ignored, and every message comes back. ArcObjects returns only
        /// those of the asked severity (0 informative, 1 warnings, 2 errors).
        /// </summary>
        public string GetMessages(ref object severity) => string.Join("\n", messages);

        /// <summary>Runs the tool; the messages of the last run stay readable.</summary>
        public object Execute(IGPProcess process, object trackCancel)
        {
            // trackCancel is never read, so a run cannot be cancelled. The messages hold only
            // these start lines and the success or error lines, fewer and in other wording than
            // ArcGIS writes, with no start or elapsed times.
            messages.Clear();
            messages.Add("Executing: " + process.ToolName);
            try
            {
                var result = new ESRI.ArcGIS.Geoprocessing.GeoProcessorResult(ESRI.ArcGIS.Geoprocessing.GpTools.Run(process, OverwriteOutput));
                messages.Add("Succeeded: " + process.ToolName);
                return result;
            }
            catch (Exception ex)
            {
                messages.Add("ERROR: " + ex.Message);
                messages.Add("Failed to execute (" + process.ToolName + ").");
                throw new COMException(string.Join("\n", messages), unchecked((int)0x80004005));
            }
        }

        public object Open(object value) => ESRI.ArcGIS.Geoprocessing.GpData.Open(value);
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    public class Intersect : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "Intersect";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; }
        public object output_type { get; set; }
        public object cluster_tolerance { get; set; }
    }

    public class Buffer : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "Buffer";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object buffer_distance_or_field { get; set; }
        public object dissolve_option { get; set; }
        public object line_side { get; set; }
        public object line_end_type { get; set; }
    }

    public class Erase : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "Erase";
        public object in_features { get; set; }
        public object erase_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
    }

    public class Select : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "Select";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object where_clause { get; set; }
    }

    public class PolygonNeighbors : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "PolygonNeighbors";
        public object in_features { get; set; }
        public object out_table { get; set; }
        public object in_fields { get; set; }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    public class CheckGeometry : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "CheckGeometry";
        public object in_features { get; set; }
        public object out_table { get; set; }
    }

    public class Dissolve : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "Dissolve";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object dissolve_field { get; set; }
        public object multi_part { get; set; }
    }

    public class MultipartToSinglepart : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "MultipartToSinglepart";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }

    /// <summary>Needs an expression language; the stand-in's Geoprocessor reports it as failed.</summary>
    public class CalculateField : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "CalculateField";
        public object in_table { get; set; }
        public object field { get; set; }
        public object expression { get; set; }
        public object expression_type { get; set; }
        public object code_block { get; set; }
    }
}

namespace ESRI.ArcGIS.ConversionTools
{
    public class FeatureClassToFeatureClass : ESRI.ArcGIS.Geoprocessor.IGPProcess
    {
        public string ToolName => "FeatureClassToFeatureClass";
        public object in_features { get; set; }
        public object out_path { get; set; }
        public object out_name { get; set; }
    }
}
