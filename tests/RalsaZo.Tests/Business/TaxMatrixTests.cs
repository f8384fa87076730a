/*
 * Tests how TaxMatrixBusiness.CreateTaxCalcList expands one tax matrix into a flat list of
 * calculation rules. The matrix's State and ProductType entries are crossed, one rule is made per
 * tribute for each pair, and each rule carries that tribute's aliquote from the matrix. Each test
 * builds the business with fake install 7 and a null second argument.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Tax;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class TaxMatrixTests
    {
        [Fact]
        public void MatrixExpandsToOneRulePerTributeStateAndProductType()
        {
            var matrix = new TaxMatrix
            {
                InNfe = true,
                ICMSAliquote = 18,
                PisAliquote = 1.65,
                COFINSAliquote = 7.6,
                TaxMatrixRuleList = new List<TaxMatrixRule>
                {
                    new TaxMatrixRule { TaxMatrixRuleTypeID = TaxMatrixRuleTypeEnum.State, TaxMatrixRuleValueID = 35 },
                    new TaxMatrixRule { TaxMatrixRuleTypeID = TaxMatrixRuleTypeEnum.State, TaxMatrixRuleValueID = 33 },
                    new TaxMatrixRule { TaxMatrixRuleTypeID = TaxMatrixRuleTypeEnum.ProductType, TaxMatrixRuleValueID = 1 },
                    new TaxMatrixRule { TaxMatrixRuleTypeID = TaxMatrixRuleTypeEnum.ProductType, TaxMatrixRuleValueID = 2 },
                }
            };

            // The second test shows which tributes are present: ICMS, PIS and COFINS, plus IPI
            // only when the matrix has an IPI CST.
            var rules = new TaxMatrixBusiness(InstallAttributes.CreateFake(7), null).CreateTaxCalcList(matrix);

            // ICMS, PIS and COFINS (no IPI CST, no II): 3 tributes x 2 states x 2 product types.
            Assert.Equal(12, rules.Count);
            // Each ICMS rule is reduced to its destination state and item type pair, in list
            // order.
            var icms = rules.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS).Select(x => (x.StateDestinationID, x.ItemTypeID)).ToList();
            // The pairs come out state first, following the order of the rule list: state 35 with
            // types 1 and 2, then state 33 with types 1 and 2.
            Assert.Equal(new (int?, int?)[] { (35, 1), (35, 2), (33, 1), (33, 2) }, icms);
            // Each COFINS rule takes the matrix's COFINSAliquote, 7.6.
            Assert.All(rules.Where(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS), x => Assert.Equal(7.6, x.Aliquote));
        }

        [Fact]
        public void IpiCstWithImportTaxOffAddsNoImportTaxRule()
        {
            // IPICstID 50 is the only difference from the first test that adds an IPI rule; the
            // matrix has no ProductType entry.
            var matrix = new TaxMatrix
            {
                InNfe = true,
                IPICstID = 50,
                TaxMatrixRuleList = new List<TaxMatrixRule> { new TaxMatrixRule { TaxMatrixRuleTypeID = TaxMatrixRuleTypeEnum.State, TaxMatrixRuleValueID = 35 } }
            };

            // There is a single state and no product type, yet four rules come out. A missing
            // dimension therefore does not empty the product, and the tribute ids run 1 to 4.
            var rules = new TaxMatrixBusiness(InstallAttributes.CreateFake(7), null).CreateTaxCalcList(matrix);

            // ICMS, PIS, COFINS and IPI for the one state; InII is false, so no II rule.
            Assert.Equal(new[] { 1, 2, 3, 4 }, rules.Select(x => x.TaxTributeID));
        }
    }
}
