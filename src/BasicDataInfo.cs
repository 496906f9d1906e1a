/*
 * Plain data holder pairing a workspace path and type with a string-to-string dictionary of
 * feature class names.
 */
using Elrozo.RuleCheck.AEHelper;
using System.Collections.Generic;
using Elrozo.RuleCheck.CheckHelper;

namespace Elrozo.RuleCheck
{
    public class BasicDataInfo
    {
        public string WorkspacePath { get; set; }

        public WorkspaceTypeEnum WorkspaceType { get; set; }

        public Dictionary<string,string> FeatureClassName { get; set; }


    }
}
