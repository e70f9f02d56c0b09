/*
 * Builds rhyming-word rounds. GetTasks pairs two rhyming words with three other words.
 * GenerateTasks shuffles the tasks, keeps count of them and, for each, puts one rhyme on the card
 * and makes its partner the answer. That answer replaces one of the three wrong words among the
 * options. Match then checks a chosen word against it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;

namespace Assets.Scripts.Pages.Bowling
{
	public class BowlingCardTask
	{
		/// <summary>
		/// Two words: one goes on the card and the other becomes the answer.
		/// </summary>
		private readonly List<string> _correct = new List<string>();

		/// <summary>
		/// Wrong options; GenerateTasks shuffles this list in place and overwrites one entry.
		/// </summary>
		private readonly List<string> _incorrect = new List<string>();

		private string _correctAnswer;

		public string WordForCard;
		public string[] WordsForAnswers = new string[3];

		/// <summary>
		/// Makes new task objects on every call, so the in-place changes GenerateTasks makes never
		/// carry into a later call; there are 18 tasks.
		/// </summary>
		private static List<BowlingCardTask> GetTasks()
		{
			var result = new List<BowlingCardTask>();

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"car",
					"jar"
				},
				_incorrect =
				{
					"cat",
					"pan",
					"duck"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"cat",
					"bat"
				},
				_incorrect =
				{
					"jar",
					"duck",
					"box"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"duck",
					"truck"
				},
				_incorrect =
				{
					"hen",
					"mail",
					"pants"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"frog",
					"log"
				},
				_incorrect =
				{
					"mitten",
					"jar",
					"fish"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"goat",
					"coat"
				},
				_incorrect =
				{
					"nail",
					"log",
					"duck"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"hat",
					"rat"
				},
				_incorrect =
				{
					"ten",
					"car",
					"log"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"mitten",
					"kitten"
				},
				_incorrect =
				{
					"frog",
					"truck",
					"coat"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"nail",
					"mail"
				},
				_incorrect =
				{
					"pen",
					"key",
					"fan"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"fox",
					"box"
				},
				_incorrect =
				{
					"fan",
					"tree",
					"dish"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"pen",
					"ten"
				},
				_incorrect =
				{
					"dog",
					"mouse",
					"goat"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"hen",
					"ten"
				},
				_incorrect =
				{
					"pan",
					"pants",
					"kitten"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"dog",
					"frog"
				},
				_incorrect =
				{
					"rat",
					"goat",
					"bat"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"snail",
					"nail"
				},
				_incorrect =
				{
					"jar",
					"cat",
					"hen"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"ants",
					"pants"
				},
				_incorrect =
				{
					"fox",
					"house",
					"truck"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"fish",
					"dish"
				},
				_incorrect =
				{
					"car",
					"hat",
					"pen"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"house",
					"mouse"
				},
				_incorrect =
				{
					"tree",
					"dog",
					"mail"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"key",
					"tree"
				},
				_incorrect =
				{
					"goat",
					"log",
					"box"
				}
			});

			result.Add(new BowlingCardTask
			{
				_correct =
				{
					"fan",
					"pan"
				},
				_incorrect =
				{
					"ten",
					"ants",
					"mouse"
				}
			});

			return result;
		}

		public static List<BowlingCardTask> GenerateTasks(int count)
		{
			var random = new System.Random();

			var tasks = GetTasks();
			tasks.Shuffle();
			// At most 18 tasks come back, so a count above that makes result[i] throw in the loop
			// below.
			var result = tasks.Take(count).ToList();

			for (int i = 0; i < count; i++)
			{
				// For car/jar, index 1 puts jar on the card and makes car the answer.
				int index = random.Next(0, 2);

				result[i].WordForCard = result[i]._correct[index];
				result[i]._correctAnswer = result[i]._correct[1 - index];

				List<string> incorrectWords = result[i]._incorrect;
				incorrectWords.Shuffle();
				// If the wrong words shuffle to pan, duck, cat and replacementIndex is 2, the
				// options become pan, duck, car, with the answer at a random slot.
				int replacementIndex = random.Next(0, 3);
				incorrectWords[replacementIndex] = result[i]._correctAnswer;

				result[i].WordsForAnswers = incorrectWords.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Exact, case-sensitive comparison; until GenerateTasks sets the answer it is null, so
		/// only a null answer matches.
		/// </summary>
		public bool Match(string answer)
		{
			return answer == _correctAnswer;
		}
	}
}
