using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.GapFill
{
    /// <summary>
    /// One gap in a GapFill. It holds the answers read from the XML, the candidate's response and
    /// its own mark.
    /// </summary>
    internal class GapFillItem : Component, IItem
    {
        /// <summary>
        /// Gets or sets candidate's actual response to answer a gap/question
        /// </summary>
        public string CurrentText { get; set; }

        /// <summary>
        /// Gets or sets the item's answer(s)
        /// </summary>
        public string AnswerList { get; set; }

        /// <summary>
        /// Gets or sets answer formula - if item requires mathematical computation to arrive the correct answer, 
        /// for example - 2+2*x-1, we store it as string as there can be multiple forumulas for the same item
        /// </summary>
        public string AnswerFormula { get; set; }

        /// <summary>
        /// Gets whether a gap fill item is formula.
        /// </summary>
        public bool IsFormula
        {
            get { return AnswerFormula.Length > 0; }
        }

        /// <summary>
        /// Gets or sets user mark for this gap fill item
        /// </summary>
        public decimal UserMark { get; set; }

        /// <summary>
        /// Gets or sets whether the answer has correct response as range - example 5.5-10, meaning any values between 5.5 to 10 are valid
        /// </summary>
        public bool IsRange { get; set; }

        /// <summary>
        /// Gets or sets whether the answer is character specific
        /// </summary>
        public bool CharacterSpecific { get; set; }

        /// <summary>
        /// Gets or sets whether the answer is case sensitive
        /// </summary>
        public bool CaseSensitive { get; set; }

        /// <summary>
        /// Gets or sets whether the answer is space sensitive
        /// </summary>
        public bool SpaceSensitive { get; set; }

        /// <summary>
        /// Gets or sets Number only Answer Type
        /// 0 - String
        /// 1 - Decimal
        /// 2 - Significant
        /// </summary>
        public int NumberOnlyType { get; set; }

        /// <summary>
        /// Gets or sets NumberOnly parameters - Decimal placeas / Significant figures
        /// </summary>
        public int NumberOnlyParameters { get; set; }

        /// <summary>
        /// Gets or sets ignorable characters - characters that are ignored when comparing with actual solution or answer
        /// </summary>
        public string IgnoredCharacters { get; set; }

        /// <summary>
        /// Gets or sets a flag telling whether a given answer allows a comma separated punctuation.
        /// </summary>
        public bool CommaSeparated { get; set; }

        /// <summary>
        /// Gets or sets group ID if this answer belongs to a group of grouped answers for combination and shared case questions
        /// </summary>
        public string CollectionId { get; set; }

        /// <summary>
        /// Gets or sets whether question has scanned response
        /// </summary>
        public bool HasScannedResponse { get; set; }

        public bool HasDiagrams { get; set; }

        /// <summary>
        /// Constructs a gap fill item by data from XML.
        /// </summary>
        /// <param name="pageXmlDoc">The XML data.</param>
        public GapFillItem(XElement pageXmlDoc)
        {
            Id = pageXmlDoc.GetAttributeValue("ID", string.Empty);
            AnswerList = pageXmlDoc.GetAttributeValue("ans", string.Empty);
            AnswerFormula = pageXmlDoc.GetAttributeValue("for", string.Empty);

            IsRange = pageXmlDoc.GetAttributeValue("ran", false);
            CharacterSpecific = pageXmlDoc.GetAttributeValue("chS", false);
            CaseSensitive = pageXmlDoc.GetAttributeValue("caS", false);
            SpaceSensitive = pageXmlDoc.GetAttributeValue("spS", false);
            NumberOnlyType = pageXmlDoc.GetAttributeValue("nOT", 0);
            NumberOnlyParameters = pageXmlDoc.GetAttributeValue("nOP", 0);
            IgnoredCharacters = pageXmlDoc.GetAttributeValue("igC", string.Empty);
            CommaSeparated = pageXmlDoc.GetAttributeValue("dcS", false);
            // null means the gap is marked on its own. Any value, even an empty string, puts the
            // gap into a collection.
            CollectionId = pageXmlDoc.GetAttributeValue("colId", (string)null);
        }

        /// <summary>
        /// Always resets CurrentText to empty, so a missing candidate element leaves a blank,
        /// unattempted gap.
        /// </summary>
        public void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            CurrentText = string.Empty;
            if (candidateXmlDoc != null)
            {
                // check if user response needs to be decoded with UrlDecode
                if (candidateXmlDoc.GetAttributeValue("encodeURI", 0) == 1)
                {
                    var data = candidateXmlDoc.Descendants("textAreas").Descendants("textArea").Descendants("data");
                    // Data under textArea elements is decoded and concatenated. Otherwise the
                    // whole element value is decoded.
                    CurrentText = data.Any()
                        ? string.Concat(data.Select(element => System.Uri.UnescapeDataString(element.Value))) 
                        : System.Uri.UnescapeDataString(candidateXmlDoc.Value);
                    HasDiagrams = candidateXmlDoc.Descendants("textAreas").Descendants("textArea")
                        .Descendants("diagramData").Any();
                }
                else
                {
                    CurrentText = candidateXmlDoc.Value;
                }

                var scannedResponse = candidateXmlDoc.GetXElementFromHigherLevel("scannedResponses");
                HasScannedResponse = scannedResponse?.HasElements ?? false;
            }
        }

        /// <summary>
        /// Returns -1 when this item cannot mark itself: it belongs to a collection, or it has
        /// neither an answer list nor a formula. The caller must treat -1 as a signal, not a mark.
        /// </summary>
        internal decimal Mark()
        {
            if (CollectionId != null)
                return -1m;

            if (AnswerList.Length == 0 && !IsFormula)
                return -1m;

            // '¬' separates alternative accepted answers. Matching any one of them gives full
            // marks.
            var answers = AnswerList.Split('¬');
            var response = CurrentText.Trim();

            if (answers.Any(answer => CheckGapFillResponse(response, answer) > 0))
            {
                UserMark = 1m;
                return 1m;
            }

            UserMark = 0m;
            return 0m;
        }

        private string removeCharacters(string inputString, string characters) =>
            characters.Aggregate(inputString, (current, charToReplace) => current.Replace(charToReplace.ToString(), ""));

        /// <summary>
        /// Returns 1 or 0. Range, formula and character-specific items are compared as numbers; all
        /// other items are compared as text.
        /// </summary>
        internal int CheckGapFillResponse(string userResponse, string correctAnswer)
        {
            // An empty answer scores 0 unless the item is a range and not a formula.
            if (correctAnswer.Length == 0)
                if (!IsRange || IsFormula)
                    return 0;

            var result = 0;

            if (IsRange || IsFormula || CharacterSpecific)
            {
                if (IgnoredCharacters.Length > 0)
                {
                    userResponse = this.removeCharacters(userResponse, this.IgnoredCharacters);
                    correctAnswer = this.removeCharacters(correctAnswer, this.IgnoredCharacters);
                }

                // With CommaSeparated, the comma is the decimal mark. "1.234,5" becomes "1234.5";
                // otherwise "1,234.5" becomes "1234.5".
                string commaSeparator = this.CommaSeparated == false ? "," : ".";
                userResponse = userResponse.Replace(" ", "");
                userResponse = userResponse.Replace(commaSeparator, "");
                if (this.CommaSeparated == true)
                {
                    userResponse = userResponse.Replace(",", ".");
                }
                while ((userResponse.Length > 1) && (userResponse[0] == 48))
                {
                    userResponse = userResponse.Substring(1);
                }

                decimal number = 0.0m;
                // Parsing uses the current culture. The '.' decimal point produced above is only
                // read correctly in cultures that use '.'.
                if (decimal.TryParse(userResponse, NumberStyles.Float, CultureInfo.CurrentCulture, out number) == false)
                {
                    return 0;
                }

                if (IsRange)
                {
                    result = markRange(number, correctAnswer);

                    return result;
                }

                var decimalAnswer = 0.0m;
                String[] stringFormulaAnswers = new String[0];

                if (IsFormula)
                {
                    stringFormulaAnswers = this.getCorrectAnswerForFormulaGapFillItem();
                }
                else
                {
                    correctAnswer = correctAnswer.Replace(" ", "");
                    correctAnswer = correctAnswer.Replace(",", "");
                    decimalAnswer = decimal.Parse(correctAnswer, System.Globalization.NumberStyles.Float);
                }


                // PART 3 - Number only

                if (this.NumberOnlyType == 1)
                {
                    int nDecPlaces = this.NumberOnlyParameters;

                    // Both sides are rounded the same way before comparing. Example: with 2
                    // places, 3.14159 and 3.145 both become 3.14 and 3.15 respectively.
                    number = SurpassMath.Round(number, nDecPlaces, System.MidpointRounding.AwayFromZero);
                    decimalAnswer = SurpassMath.Round(decimalAnswer, nDecPlaces, System.MidpointRounding.AwayFromZero);

                    if (stringFormulaAnswers.Length != 0)
                    {
                        for (int i = 0; i < stringFormulaAnswers.Length; i++)
                        {
                            stringFormulaAnswers[i] = SurpassMath.Round(decimal.Parse(stringFormulaAnswers[i], System.Globalization.NumberStyles.Float), nDecPlaces, System.MidpointRounding.AwayFromZero).ToString();
                        }
                    }


                }
                else if (this.NumberOnlyType == 2)
                {
                    int nSigFigs = this.NumberOnlyParameters;

                    number = RoundToSignificantDigits(number, nSigFigs);
                    decimalAnswer = RoundToSignificantDigits(decimalAnswer, nSigFigs);

                    if (stringFormulaAnswers.Length != 0)
                    {
                        for (int i = 0; i < stringFormulaAnswers.Length; i++)
                        {
                            stringFormulaAnswers[i] = this.RoundToSignificantDigits(decimal.Parse(stringFormulaAnswers[i], System.Globalization.NumberStyles.Float), nSigFigs).ToString();
                        }
                    }
                }

                //HERE WE CHECK THE FORMULA PART
                if (IsFormula)
                {
                    for (int i = 0; i < stringFormulaAnswers.Length; i++)
                    {
                        // Uses a relative tolerance of 1e-12 rather than exact equality, so
                        // formula results with tiny representation error still match.
                        if (compareNumbers(number, decimal.Parse(stringFormulaAnswers[i], System.Globalization.NumberStyles.Float)) && stringFormulaAnswers[i].ToString() != "false")
                            return 1;
                    }
                    return 0;
                }

                if (!IsFormula && number == decimalAnswer)
                   return 1;

                return 0;
            }
            else
            {
                result = markNoneFormula(userResponse, correctAnswer);

                return result;
            }
        }

        /// <summary>
        /// Text comparison. Case is folded unless CaseSensitive is set, spaces are removed unless
        /// SpaceSensitive is set, and ignored characters are stripped from both sides.
        /// </summary>
        private int markNoneFormula(string UserResponse, string CorrectAnswer)
        {
            // if not case sensitive
            if (!CaseSensitive)
            {
                UserResponse = UserResponse.ToLower();
                CorrectAnswer = CorrectAnswer.ToLower();
            }

            // if answer is space sensitive, then dont' strip the string
            if (!SpaceSensitive)
            {
                UserResponse = UserResponse.Replace(" ", "");
                CorrectAnswer = CorrectAnswer.Replace(" ", "");

            }
            // strip out any of our ignored characters
            if (IgnoredCharacters.Length > 0)
            {
                UserResponse = removeCharacters(UserResponse, IgnoredCharacters);
                CorrectAnswer = removeCharacters(CorrectAnswer, IgnoredCharacters);
            }


            // HTML version – decode codes into proper chars to see if they are the same
            return (WebUtility.HtmlDecode(CorrectAnswer) == UserResponse) ? 1 : 0;
        }

        private static bool compareNumbers(decimal num1, decimal num2)
        {
            var diff = Math.Abs(num1 - num2);
            var diff1 = Math.Abs(num1 * 0.000000000001m);
            var diff2 = Math.Abs(num2 * 0.000000000001m);

            if (diff < diff1 && diff < diff2 || num1 == num2)
                return true;

            else
                return false;
        }


        private string[] getCorrectAnswerForFormulaGapFillItem()
        {
            throw new NotImplementedException();
        }

        private int markRange(decimal UserResponseAsANumber, string CorrectAnswer)
        {
            // "E-" is masked so that a negative exponent is not read as the range dash. Example:
            // "1E-3-5" splits into "1EXP3" and "5".
            var correctAnswers = CorrectAnswer.Replace("E-", "EXP").Split('-');

            // since E- can be in the answer, the split splits that into 2 answers, we need to fix this
            if (correctAnswers.Length > 1)
            {
                for (var i = 0; i < correctAnswers.Length; i++)
                {
                    // An empty piece comes from a leading minus sign. It is dropped and the sign
                    // is joined to the next piece. Example: "-5-10" becomes ["-5", "10"].
                    if (correctAnswers[i] == "" && i < correctAnswers.Length - 1)
                    {
                        var tempCorrectAns = new System.Collections.Generic.List<string>(correctAnswers);

                        tempCorrectAns.RemoveAt(i);
                        correctAnswers = tempCorrectAns.ToArray();
                        correctAnswers[i] = "-" + correctAnswers[i];
                    }
                }
            }

            var minAnswer = correctAnswers[0].Replace("EXP", "E-");
            minAnswer = minAnswer.Replace(" ", "");
            minAnswer = minAnswer.Replace(",", "");
            // Leading zeros are trimmed, but a lone "0" stays. An empty minimum would throw
            // IndexOutOfRangeException here.
            while (minAnswer != "0" && minAnswer[0] == '0')
            {
                minAnswer = minAnswer.Substring(1);
            }

            var min = decimal.Parse(minAnswer, System.Globalization.NumberStyles.Float);

            var maxAnswer = correctAnswers[1].Replace("EXP", "E-");
            maxAnswer = maxAnswer.Replace(" ", "");
            maxAnswer = maxAnswer.Replace(",", "");
            var max = decimal.Parse(maxAnswer, System.Globalization.NumberStyles.Float);

            // Both bounds are inclusive.
            if (UserResponseAsANumber >= min && UserResponseAsANumber <= max)
            {
                return 1;
            }

            return 0;
        }

        private decimal RoundToSignificantDigits(decimal d, int digits)
        {
            if (d == 0m)
                return 0m;

            // Scales d into the range [0.1, 1) before rounding. Example: 1234 with 2 digits has
            // scale 10^4, so 0.1234 rounds to 0.12 and the result is 1200.
            decimal scale = (decimal)Math.Pow(10, Math.Floor(Math.Log10((double)Math.Abs((double)d))) + 1);
            return scale * SurpassMath.Round((d / scale), digits, System.MidpointRounding.AwayFromZero);
        }


        #region Serialisation

        public override XElement Serialise()
        {
            var xElement = new XElement("i");
            xElement.Add(new XAttribute("id", Id));
            xElement.Add(new XText(CurrentText));
            return xElement;
        }

        #endregion
    }
}
