/*
 * Evaluates branching conditions written as getResponse("itemId") = "value" against a candidate's
 * item responses. IsSatisfied turns each such clause into 'True' or 'False' by looking up that
 * item's response and comparing it with the expected value after sorting the characters of both.
 * It then hands the rewritten expression to the shared static DataTable's Compute. Validate uses
 * the same pattern and table: it substitutes 'True' for every clause and checks that Compute
 * yields a bool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Conditions
{
	/// <summary>
	/// Provides the logic to evaluate the conditions according to the candidate response to the item.
	/// </summary>
	internal class GetResponseCondition : IBranchingCondition<IEnumerable<DeliveredItemResponse>>
	{
		/// <summary>
		/// Group 1 captures the item id and group 2 the expected value; spaces around the name,
		/// parentheses and equals sign are tolerated.
		/// </summary>
		internal const string GetResponseRegExPattern = @" *getResponse *\( *""([^""]*)"" *\) *\= *""([^""]*)"" *";
		internal const string QuotedStringPattern = @"""([^""]*)""";
		internal const string NoResponse = "NoResponse";

		private static readonly DataTable m_dataTable = new DataTable();

		/// <summary>
		/// Evaluates whether a condition has been satisfied.
		/// Evaluates a condition using a <see cref="DataTable"/> and applying the required transformations.
		/// e.g GetResponse("Id1") = "Option A"
		/// </summary>
		public bool IsSatisfied(string branchingCondition, IEnumerable<DeliveredItemResponse> itemResponse)
		{
			if (string.IsNullOrWhiteSpace(branchingCondition))
			{
				// A blank condition places no restriction, so it always counts as satisfied.
				return true;
			}

			if (itemResponse == null)
			{
				return false;
			}

			string evaluatedCondition = branchingCondition;

			// Reuses the caller's list when possible so the sequence is enumerated only once.
			IList<DeliveredItemResponse> itemResponses = (IList<DeliveredItemResponse>)(itemResponse as IList<DeliveredItemResponse>) ??
				itemResponse.ToList();

			if (itemResponses.Count == 0)
			{
				return false;
			}

			MatchCollection matchedCollection = Regex.Matches(branchingCondition, GetResponseRegExPattern);

			if (matchedCollection.Count > 0)
			{
				evaluatedCondition = branchingCondition;

				foreach (Match matched in matchedCollection)
				{
					string stringToEvaluate = null;
					MatchCollection responseMatched = Regex.Matches(matched.ToString(), QuotedStringPattern);

					// A clause needs two quoted strings (the id and the value); otherwise it is
					// left unchanged in the expression.
					if (responseMatched.Count <= 1)
					{
						continue;
					}

					stringToEvaluate = responseMatched[0].Value.Replace("\"", "");

					char[] arrangedMatched = responseMatched[1].Value.ToCharArray();
					// The quoted value still includes its quote marks, which sort before letters
					// and are stripped at the expected response. For example, "CA" sorts to ""AC
					// and becomes AC, so selection order does not matter.
					string orderedMatched = new string(arrangedMatched.OrderBy(on => on).ToArray());

					// An unanswered item becomes NoResponse. That word is sorted the same way as
					// the expected value, so a condition expecting "NoResponse" matches.
					string response = getActualResponse(stringToEvaluate.Trim(), itemResponses) ?? NoResponse;

					if (string.IsNullOrEmpty(response) == false)
					{
						char[] arrangedResponse = response.ToCharArray();
						response = new string(arrangedResponse.OrderBy(os => os).ToArray());
					}

					string expectedResponse = orderedMatched.Replace("\"", "");

					// An empty expected value needs an exactly empty response; otherwise a
					// substring test is used. For example, response BA sorts to AB, and expected A
					// gives 'True'.
					evaluatedCondition = evaluatedCondition.Replace(matched.ToString(), (expectedResponse.Equals("") ? response.Equals(expectedResponse) : response.Contains(expectedResponse)) ? "'True'" : "'False'");
				}
			}

			// Any remaining double quotes become single quotes, the string-literal form that
			// DataTable expressions accept.
			evaluatedCondition = evaluatedCondition.Replace("\"", "'");

			try
			{
				// A non-boolean result causes the cast to throw, and that is reported like a
				// syntax error.
				return (bool)m_dataTable.Compute(evaluatedCondition, "");
			}
			catch (DataException ex)
			{
				throw new BranchingConditionEvaluationException("Unable to evaluate the branching condition.", ex)
				{
					OriginalCondition = branchingCondition,
					EvaluatedCondition = evaluatedCondition,
				};
			}
			catch (InvalidCastException ex)
			{
				throw new BranchingConditionEvaluationException("Unable to evaluate the branching condition.", ex)
				{
					OriginalCondition = branchingCondition,
					EvaluatedCondition = evaluatedCondition,
				};
			}
		}

		/// <summary>
		/// Gets the actual response for a <see cref="DeliveredItemResponse"/>.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="itemResponse">Colletion of item's response.</param>
		/// <returns>Response to the item.</returns>
		private string getActualResponse(string itemId, IEnumerable<DeliveredItemResponse> itemResponse)
		{
			string resp = null;
			DeliveredItemResponse responses = itemResponse.FirstOrDefault(e => e.ItemId == itemId);

			if (responses != null)
			{
				resp = responses.Response;
			}

			return resp;
		}

		/// <summary>
		///		Evaluates whether a condition is a valid expression.
		/// </summary>
		internal static bool Validate(string condition)
		{
			if (string.IsNullOrWhiteSpace(condition))
			{
				return true;
			}

			try
			{
				Regex regExPattern = new Regex(GetResponseRegExPattern);

				string evaluatedCondition = regExPattern
											.Replace(condition, (matched) => "'True'")
											.Replace(@"\""", "'");

				return m_dataTable.Compute(evaluatedCondition, string.Empty) is bool;
			}
			catch (DataException)
			{
			}

			return false;
		}
	}
}
