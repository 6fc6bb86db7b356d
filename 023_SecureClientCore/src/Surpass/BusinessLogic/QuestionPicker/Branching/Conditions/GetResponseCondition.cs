/*
 * Evaluates a branching condition text against delivered item responses. Each clause of the form
 * getResponse("id") = "value" is replaced by 1 or 0 according to that item's response. Remaining
 * quotes are then removed, and the rewritten text is evaluated as a boolean expression by a shared
 * DataTable. Evaluation failures surface as BranchingConditionEvaluationException carrying both
 * the original and the rewritten condition. IsValidCondition gives a syntax check using the same
 * rewrite, with every clause taken as true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Errors;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Conditions
{
    internal class GetResponseCondition : IBranchingCondition<IEnumerable<DeliveredItemResponse>>
    {
        /// <summary>
        /// Captures the item id and expected value of one getResponse clause, allowing spaces
        /// around the parentheses and the equals sign. Neither value can contain a quote.
        /// </summary>
        internal const string GetResponseRegExPattern = @" *getResponse *\( *""([^""]*)"" *\) *\= *""([^""]*)"" *";
        internal const string QuotedStringPattern = @"""([^""]*)""";
        internal const string NoResponse = "NoResponse";
        /// <summary>
        /// Used only as an expression evaluator through Compute. Because it is static, all
        /// instances and IsValidCondition share it.
        /// </summary>
        private static readonly DataTable m_dataTable = new DataTable();

        public bool IsSatisfied(string condition, IEnumerable<DeliveredItemResponse> itemResponses)
        {
            // An empty or whitespace condition means the rule always applies. Null or empty
            // responses make any other condition false without evaluating it.
            if (string.IsNullOrWhiteSpace(condition))
            {
                return true;
            }

            if (itemResponses == null)
            {
                return false;
            }

            IList<DeliveredItemResponse> itemResponseList = itemResponses as IList<DeliveredItemResponse> ?? itemResponses.ToList();

            if (!itemResponseList.Any())
            {
                return false;
            }

            string FormattedString = condition;

            var regMatches = Regex.Matches(condition, GetResponseRegExPattern);
            if (regMatches.Count > 0)
            {
                foreach (System.Text.RegularExpressions.Match x in regMatches)
                {
                    // The first quoted string in the match is the item id and the second is the
                    // expected value. A match yielding fewer than two is left in the text.
                    var StringMatched = Regex.Matches(x.ToString(), QuotedStringPattern);
                    if (StringMatched.Count <= 1)
                    {
                        continue;
                    }

                    var ItemId = StringMatched[0].Value.Replace("\"", "");
                    // The expected value and the response are both sorted by character, so letter
                    // order is ignored. The expected value still includes its quotes here, and
                    // they are stripped in the comparison below.
                    var FieldValue1 = new string(StringMatched[1].Value.ToCharArray().OrderBy(c => c).ToArray());
                    // An item with no delivered response compares as the text NoResponse.
                    var ItemResponse = GetItemResponse(ItemId.Trim(), itemResponseList) ?? NoResponse;
                    if (!string.IsNullOrEmpty(ItemResponse))
                    {
                        ItemResponse = new string(ItemResponse.ToCharArray().OrderBy(c => c).ToArray());
                    }

                    // An empty expected value needs an exactly empty response. Otherwise the
                    // sorted response must contain the sorted expected value. Example: expected
                    // "BA" and response "CAB" give AB within ABC, so the clause becomes 1.
                    string replace = ((FieldValue1.Replace("\"", "").Equals("") ? ItemResponse.Equals(FieldValue1.Replace("\"", "")) : ItemResponse.Contains(FieldValue1.Replace("\"", ""))) ? "1" : "0");
                    FormattedString = FormattedString.Replace(x.ToString(), replace);
                }
            }
            FormattedString = FormattedString.Replace("\"", "");
            try
            {
                // The cast throws InvalidCastException when the expression evaluates to something
                // other than a bool.
                return (bool)m_dataTable.Compute(FormattedString, string.Empty);
            }
            catch (DataException dataException)
            {
                throw new BranchingConditionEvaluationException("Error evaluating Branching Condition.", dataException) { OriginalCondition = condition, EvaluatedCondition = FormattedString };
            }
            catch (InvalidCastException invalidCastException)
            {
                throw new BranchingConditionEvaluationException("Error evaluating Branching Condition.", invalidCastException) { OriginalCondition = condition, EvaluatedCondition = FormattedString };
            }
        }

        private string GetItemResponse(string itemId, IEnumerable<DeliveredItemResponse> itemResponse)
        {
            string response = null;
            var deliveredItemResponse = itemResponse.FirstOrDefault(a => a.ItemId == itemId);

            if (deliveredItemResponse != null)
            {
                response = deliveredItemResponse.Response;
            }

            return response;
        }

        /// <summary>
        /// A very simple check that validates the condition's syntax.
        /// </summary>
        /// <param name="condition">The condition string to evaluate.</param>
        /// <returns>If the condition could be valid. If it's false, the condition certainly is invalid.</returns>
        internal static bool IsValidCondition(string condition)
        {
            if (string.IsNullOrWhiteSpace(condition)) return true;
            try
            {
                // Each clause is taken as true, so only the surrounding expression syntax is
                // tested. An expression that evaluates to a non-bool value returns false.
                string FormattedString = new Regex(GetResponseRegExPattern).Replace(condition, "1");
                return m_dataTable.Compute(FormattedString, string.Empty) is bool;
            }
            catch (DataException)
            {
                /* If there is a syntax error in the parsed expression it throws an exception */
            }
            return false;
        }
    }
}
