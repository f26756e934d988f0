using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	/// <summary>
	/// One block of display text with its justification and colour, produced by parsing inline
	/// function calls.
	/// </summary>
	public class ControlText
	{
		public enum JustificationStyle
		{ LEFT_JUSTIFY, CENTER_JUSTIFY, RIGHT_JUSTIFY, FULL_JUSTIFY, NO_CHANGE = 255 };
		public enum ColourStyle
		{ NONE, ON_AIR, NORMAL, NEXT_TO_AIR, INVERTED, INVERTED_ON_AIR, INVERTED_NORMAL, INVERTED_NEXT_TO_AIR, CLR_TALLY_BLOCK = 255 };
        public enum ACFunctionProcessingType
        { PROCESS_EACH_AC, PROCESS_FIRST_AC }
		public class ControlTextResult
		{
			public string evaluatedText;
			public List<ControlText> parsedCT;
		}
		private static readonly string[] controlTextFunctions =
			new string[] { "ac", "af", "aj", "fn", "lin", "chr", "dcs", "dcp" };

		public ControlText()
		{
		}
		public ControlText(JustificationStyle js, ColourStyle cs, string t)
		{
			justification = js;
			colour = cs;
			text = t;
		}
		/// <summary>
		/// Letters are held back while they could still start a function name, so "a" waits to see
		/// whether "c(" follows.
		/// </summary>
		private static bool PrefixOfFunctionName(string prefix)
		{
			foreach (string functionName in controlTextFunctions)
			{
				if (functionName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
		public static List<ControlText> ParseControlText(string expression, ACFunctionProcessingType ACProcessingType)
		{
			int root = 0;
			List<ControlText> parsedCT;

			if (expression == null)
				expression = "";
			ControlTextResult result = Parse(expression, ref root, true, ACProcessingType);
			parsedCT = result.parsedCT;
			// Centre and full blocks are moved to the end of the list in their original order,
			// after all left and right blocks.
			ReOrderControlText(parsedCT);
			// Runs after reordering so a block repeating its predecessor's justification gets
			// NO_CHANGE and only changes are sent.
			PostProcessControlText(parsedCT);
			return parsedCT;

		}
		private static void ReOrderControlText(List<ControlText> parsedCT)
		{
			int size = parsedCT.Count;
			for (int i = 0; i < size; i++)
			{
				if ((parsedCT[i].justification == JustificationStyle.CENTER_JUSTIFY) ||
					(parsedCT[i].justification == JustificationStyle.FULL_JUSTIFY))
				{
					// The element moved to the tail is not revisited because size shrinks; i--
					// re-examines the element that slid into this slot.
					parsedCT.Add(parsedCT[i]);
					parsedCT.RemoveAt(i);
					i--;
					size--;
				}
			}
		}
		private static void PostProcessControlText(List<ControlText> parsedCT)
		{
			JustificationStyle currentJustification = JustificationStyle.NO_CHANGE; ;
			foreach (ControlText element in parsedCT)
			{
				if (element.justification != currentJustification)
				{
					currentJustification = element.justification;
				}
				else
				{
					element.justification = JustificationStyle.NO_CHANGE;
				}
			}
		}

		/// <summary>
		/// Recursive descent: a nested call returns at the matching ')' with currentPos set to it,
		/// giving the argument text back to the caller.
		/// </summary>
		private static ControlTextResult Parse(string expression,
			ref int currentPos,
			bool isRoot,
            ACFunctionProcessingType ACProcessingType)

		{
			ControlTextResult result = new ControlTextResult();
			ControlText currentCT;

            List<ControlText> parsedCT = new List<ControlText>();
			JustificationStyle parsedJS = JustificationStyle.LEFT_JUSTIFY;
			JustificationStyle currentJS = JustificationStyle.LEFT_JUSTIFY;
			ColourStyle parsedCS = ColourStyle.NORMAL;
			ColourStyle currentCS = ColourStyle.NORMAL;
			string parsedText = "";
			string currentFunctionName = "";

			bool alreadyComputedAc = false;
			// start parse here

			for (int i = currentPos; i < expression.Length; ++i)
			{
				// A nested call returns only a text, never blocks, so colour and alignment set
				// inside an argument are lost.
				if (expression[i] == '(')
				{
					// start of a nested function. Parse it...
					int nextPos = i + 1;
					ControlTextResult nestedResult = Parse(expression, ref nextPos, false, ACProcessingType);

					// process the function...
					// first check to see if what we got is actually a function name.
					parsedText += currentFunctionName;
					currentFunctionName = "";

					// The function is chosen by the end of the accumulated text, so unmatched text
					// such as "x(" falls through and its argument is dropped.
					if (parsedText.EndsWith("fn", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 2);
						alreadyComputedAc = false;
					}
					else if (parsedText.EndsWith("af", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 2);
						// Only argument 16 inverts; a non-numeric argument is ignored.
						if (!String.IsNullOrEmpty(nestedResult.evaluatedText) &&
							Utils.IsNumeric(nestedResult.evaluatedText) &&
							Convert.ToInt32(nestedResult.evaluatedText) == 16)
						{
							// invert function
							currentCS |= ColourStyle.INVERTED;

							// cr control text needs additional check. If current cr control text is empty, however
							// prev control text is "normal", then this inverted cr control text should be
							// a separate one
							if (currentCS != parsedCS ||
								currentJS != parsedJS)
							{
								currentCT = new ControlText(parsedJS,
									parsedCS,
									parsedText);
								parsedCT.Add(currentCT);
								parsedText = "";
								parsedCS = currentCS;
								parsedJS = currentJS;
							}
						}
						alreadyComputedAc = false;
					}
					else if (parsedText.EndsWith("ac", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 2);
						// In PROCESS_FIRST_AC mode only the first of consecutive ac calls takes
						// effect; any other character or function re-arms it.
						if (ACProcessingType == ACFunctionProcessingType.PROCESS_EACH_AC ||
							(alreadyComputedAc == false))
						{
							// do not create a new CT block, but still compute Active Color Space..
							if (!String.IsNullOrEmpty(nestedResult.evaluatedText) &&
								Utils.IsNumeric(nestedResult.evaluatedText))
							{
								// Only the low two bits are kept, so the inverted flag is cleared
								// and a value of 5 becomes ON_AIR.
								currentCS = (ColourStyle)(Convert.ToInt32(nestedResult.evaluatedText) & 0x03);
							}
						}
						alreadyComputedAc = true;
					}
					else if (parsedText.EndsWith("aj", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 2);

						// change alignment...
						if (!String.IsNullOrEmpty(nestedResult.evaluatedText) &&
							Utils.IsNumeric(nestedResult.evaluatedText))
						{
							currentJS = (JustificationStyle)(Convert.ToInt32(nestedResult.evaluatedText));
						}
						alreadyComputedAc = false;
					}
					else if (parsedText.EndsWith("lin", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 3);
						alreadyComputedAc = false;
					}
					else if (parsedText.EndsWith("chr", StringComparison.OrdinalIgnoreCase))
					{
						// strip off the function name
						parsedText = parsedText.Substring(0, parsedText.Length - 3);
						if (Utils.IsNumeric(nestedResult.evaluatedText))
						{
							int chr = Convert.ToInt32(nestedResult.evaluatedText);
							if (chr >= 0 && chr <= 255)
							{
								// Character 219 becomes one inverted space emitted as its own
								// block.
								if (chr == Constants.CHR_INVERT_COLOUR_VALUE)
								{
									// inverted contol text block, make it a separate one
									// first turn on inverted bit
									currentCS |= ColourStyle.INVERTED;
									// cr control text needs additional check. If current cr control text is empty, however
									// prev control text is "normal", then this inverted cr control text should be
									// a separate one
									if (currentCS != parsedCS ||
											currentJS != parsedJS)
									{
										currentCT = new ControlText(parsedJS,
										parsedCS,
										parsedText);
										parsedCT.Add(currentCT);
										parsedText = "";
										parsedCS = currentCS;
										parsedJS = currentJS;
									}
									// treat x DB as invert space and provide it as a separate string
									// then reset if not next to tally colour after
									parsedText += " ";
									// The mask keeps only the two colour bits, ending the
									// inversion after that space.
									currentCS &= ColourStyle.NEXT_TO_AIR;
									if (currentCS != 0)
									{
										currentCT = new ControlText(parsedJS,
											parsedCS,
											parsedText);
									}
									else
									{
                                        // With no colour bits left the space block is marked to
                                        // clear the tally block.
                                        currentCT = new ControlText(parsedJS,
                                        ColourStyle.CLR_TALLY_BLOCK,
										parsedText);
									}

									parsedCT.Add(currentCT);
									parsedText = "";
									parsedCS = currentCS;
									parsedJS = currentJS;
								}
								else
								{

									if (currentCS != parsedCS ||
											currentJS != parsedJS)
									{
										currentCT = new ControlText(parsedJS,
										parsedCS,
										parsedText);
										parsedCT.Add(currentCT);
										parsedText = "";
										parsedCS = currentCS;
										parsedJS = currentJS;
									}
									parsedText += ((char)chr);
								}
							}
						}
						alreadyComputedAc = false;
					}
					// set the new position..., current position in this child result refers to current
					// index of ')', so next one is ')'+1
					i = nextPos;
				}
				else if (expression[i] == ')')
				{
					// end of function, if it is a nested function, 
					// return current result to the parent function
					currentPos = i;
					// At root level a stray ')' is ordinary text.
					if (!isRoot)
					{
						result.evaluatedText = parsedText;
						return result;
					}
					parsedText += expression[i];
					alreadyComputedAc = false;
				}

				else if (PrefixOfFunctionName(currentFunctionName + expression[i]))
				{
					// got a candidate for a function name, string it
					currentFunctionName += expression[i];
				}
				else
				{
					// A change of colour or justification closes the pending block first, so the
					// new style begins with this character; this can emit an empty block.
					if (currentCS != parsedCS ||
						currentJS != parsedJS)
					{
						// got a new control text block with unique CS, create one
						currentCT = new ControlText(parsedJS,
							parsedCS,
							parsedText);
						parsedCT.Add(currentCT);
						parsedText = "";
						parsedCS = currentCS;
						parsedJS = currentJS;
					}
					parsedText += currentFunctionName + expression[i].ToString();
					currentFunctionName = "";
					alreadyComputedAc = false;


				}
			}
			if (isRoot)
			{
				// Leftover partial function letters at the end are flushed as plain text.
				if (!string.IsNullOrEmpty(parsedText) ||
					!string.IsNullOrEmpty(currentFunctionName))
				{
					parsedText += currentFunctionName;
					currentCT = new ControlText(parsedJS,
						parsedCS,
						parsedText);
					parsedCT.Add(currentCT);
				}

				result.parsedCT = parsedCT;
			}
			return result;
		}
		public string text;
		public JustificationStyle justification;
		public ColourStyle colour;
	}
}
