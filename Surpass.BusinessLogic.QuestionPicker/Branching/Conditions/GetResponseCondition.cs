/*
 * Decides whether a branching condition holds for the responses delivered so far. Each
 * getResponse("item") = "value" clause is replaced by true or false by comparing the sorted
 * letters of the expected value with the item's sorted recorded response. The rest of the text,
 * with double quotes turned into apostrophes, is then evaluated by DataTable.Compute, and
 * evaluation errors are wrapped with both the original and the derived condition. For example,
 * getResponse("Q1") = "A" and getResponse("Q2") = "BC", with Q1 answered A and Q2 answered CB,
 * becomes true and true, which yields true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Conditions
{
  internal class GetResponseCondition : IBranchingCondition<IEnumerable<DeliveredItemResponse>>
  {
    /// <summary>
    /// Has no columns or rows; it serves only as an expression evaluator shared by IsSatisfied and
    /// Validate.
    /// </summary>
    private static readonly DataTable m_dataTable = new DataTable();

    internal const string GetResponseRegExPattern = @" *getResponse *\( *""([^""]*)"" *\) *\= *""([^""]*)"" *";
    internal const string QuotedStringPattern = @"""([^""]*)""";
    /// <summary>
    /// Substituted for an item with no delivered response, so a clause expecting NoResponse matches
    /// once both sides are sorted.
    /// </summary>
    internal const string NoResponse = "NoResponse";

    public  bool IsSatisfied(string condition, IEnumerable<DeliveredItemResponse> respondedItems)
    {
      if (string.IsNullOrWhiteSpace(condition))
      {
        return true;
      }
      // A non-empty condition with null or empty responses is false and is never parsed, so
      // malformed text cannot throw on this path.
      if (respondedItems == null)
      {
        return false;
      }
      var respondedItemsList = respondedItems as IList<DeliveredItemResponse> ?? respondedItems.ToList();
      if (respondedItemsList.Count == 0)
      {
        return false;
      }

      //Replace GetResponse() Calls 
      var findResponseMatches = Regex.Matches(condition, GetResponseRegExPattern);
      var derivedCondition = condition;
      if (findResponseMatches.Count > 0)
      {
        
        foreach (Match match in findResponseMatches)
        {
          // The first quoted string in the matched clause is the item id and the second is the
          // expected letters.
          var quotedStrings = Regex.Matches(match.ToString(), QuotedStringPattern);
          if (quotedStrings.Count > 1)
          {
            var itemId = quotedStrings[0].Value.Replace("\"", "");
            var inputResponse = new string(quotedStrings[1].Value.ToCharArray()
              .OrderBy(x => x)//sorting so that the order does not matter
              .ToArray());
            var actualResponse = getActualResponse(itemId.Trim(), respondedItemsList) ?? NoResponse;
            if (!string.IsNullOrEmpty(actualResponse))
            {
              actualResponse = new string(actualResponse.ToCharArray()
                .OrderBy(x => x) //sorting so that the order does not matter
                .ToArray());
            }
            // An empty expected value needs an exactly empty response; otherwise the sorted
            // expected text must appear inside the sorted response. For example, "BA" sorts to two
            // quotes then AB, which is stripped to AB, and response CAB becomes ABC, which
            // contains AB, so the clause becomes true.
            derivedCondition = derivedCondition.Replace(match.ToString(),
              inputResponse.Replace("\"", "").Equals("")
                ? actualResponse.Equals(inputResponse.Replace("\"", ""))? " true ": " false "
                : actualResponse.Contains(inputResponse.Replace("\"", ""))?" true ":" false ");
          }
        }
      }
      
      //prepare the derived condition string for evaluation with Datatable's Compute method
      derivedCondition = derivedCondition.Replace("\"", "'");
      try
      {
        //m_dataTable.Compute is a DataException Risk - if the Condition String is invalid e.g. "2 and 2 = 4" 
        return (bool) m_dataTable.Compute(derivedCondition, "");
      }
      catch (DataException exc)
      {
        throw new BranchingConditionEvaluationException(
          "Error evaluating branching condition. See inner exception for more details.", exc)
        {
          OriginalCondition = condition,
          EvaluatedCondition = derivedCondition
        };
      }
      catch (InvalidCastException exc)
      {
        throw new BranchingConditionEvaluationException(
          "Error evaluating branching condition. See inner exception for more details.", exc)
        {
          OriginalCondition = condition,
          EvaluatedCondition = derivedCondition
        };
      }
    }

    private string getActualResponse(string itemId, IEnumerable<DeliveredItemResponse> deliveredItems)
    {
      string response = null;
      var item = deliveredItems.FirstOrDefault(x => x.ItemId == itemId);
      if (item != null)
      {
        response = item.Response;
      }

      return response;
    }

    /// <summary>
    /// Every clause is replaced by true, so only the surrounding logic is checked; syntax errors
    /// surface as DataException and give false.
    /// </summary>
    internal static bool Validate(string condition)
    {
      if (string.IsNullOrWhiteSpace(condition))
      {
        return true;
      }
      try
      {
        var regEx = new Regex(GetResponseRegExPattern);
        var validationCondition = regEx.Replace(condition, " true ").Replace("\"","'");
        return m_dataTable.Compute(validationCondition, string.Empty) is bool;
      }
      catch (DataException)
      {
      }
      return false;
    }
  }
}
