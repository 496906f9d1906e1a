/*
 * Checks the rule list from RuleCheckOpertion.GetAllRules: it holds a known rule from each of four
 * groups, no rule name matches a public method of the base class, and entries are ordered by group
 * name, then by rule name.
 */
using System;
using System.Linq;
using System.Reflection;
using Elrozo.RuleCheck;
using Elrozo.RuleCheck.XJRuleCheck;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class RuleListTests
    {
        [Fact]
        public void GetAllRules_lists_rules_of_each_group_without_base_methods_sorted_by_type_then_name()
        {
            var rules = RuleCheckOpertion.GetAllRules();

            Assert.Contains(Tuple.Create("JZ001", RuleType.地类属性与举证照片逻辑性检查.ToString()), rules);
            Assert.Contains(Tuple.Create("TX001", RuleType.图形属性规范性检查.ToString()), rules);
            Assert.Contains(Tuple.Create("BN001", RuleType.通用类表内逻辑性检查.ToString()), rules);
            Assert.Contains(Tuple.Create("KZST001", RuleType.单图斑建库人工检查.ToString()), rules);

            // GetMethods returns public methods, inherited ones included, so no rule may share a
            // name with any public member method the base exposes.
            var baseMethods = typeof(RuleCheckBase_DTB).GetMethods().Select(m => m.Name).ToHashSet();
            Assert.DoesNotContain(rules, r => baseMethods.Contains(r.Item1));

            // Each neighbouring pair must be in order: an earlier group name under the current
            // culture, or the same group and a name that is not greater.
            for (int i = 1; i < rules.Count; i++)
            {
                int byType = string.Compare(rules[i - 1].Item2, rules[i].Item2, StringComparison.CurrentCulture);
                Assert.True(byType < 0 || (byType == 0 && string.Compare(rules[i - 1].Item1, rules[i].Item1, StringComparison.CurrentCulture) <= 0),
                    $"{rules[i - 1]} before {rules[i]}");
            }
        }
    }
}
