/*
 * Finds every way to write a target sum as a1 × k1 + a2 × k2, where k1 and k2 are two entries of a
 * coefficient list and neither count is 1 or 2. FindCombinations parses the text fields of a
 * KarasInput, builds and sorts the coefficient list, and hands every pair of entries to
 * ComputeVariant. It then sorts all results by total count and formats each one as a line. Input
 * errors come back as a single message line instead of results.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace WordSearchAssistant.classes
{
    public class Karas
    {
        /// <summary>
        /// Overload that passes no BackgroundWorker.
        /// </summary>
        public static List<string> FindCombinations(KarasInput karasInput)
        {
            return FindCombinations(karasInput, null);
        }
        public static List<string> FindCombinations(KarasInput karasInput,
        BackgroundWorker backgroundWorker)
        {
            List<string> output = new List<string>();
            List<int> ks = new List<int>();
            // Kvideo offset. It stays 0 when the field is empty or not a number, and then no
            // shifted coefficients are added below.
            int kv = 0;
            //проверяем сумму
            if (!int.TryParse(karasInput.Sum, out int sum))
            {
                output.Add("Не введена сумма очков");
                return output;
            }
            else
            {
                //добавляем коэффициенты
                if (karasInput.K1 != "")
                {
                    int.TryParse(karasInput.K1, out int n);
                    ks.Add(n);
                }
                if (karasInput.K2 != "")
                {
                    int.TryParse(karasInput.K2, out int n);
                    ks.Add(n);
                }
                if (karasInput.K3 != "")
                {
                    int.TryParse(karasInput.K3, out int n);
                    ks.Add(n);
                }
                if (karasInput.K4 != "")
                {
                    int.TryParse(karasInput.K4, out int n);
                    ks.Add(n);
                }
                if (karasInput.K5 != "")
                {
                    int.TryParse(karasInput.K5, out int n);
                    ks.Add(n);
                }
                if (karasInput.K6 != "")
                {
                    int.TryParse(karasInput.K6, out int n);
                    ks.Add(n);
                }
                if (karasInput.Kvideo != "")
                    int.TryParse(karasInput.Kvideo, out kv);
                // множитель 0 (или не число) не учитываем: на него делится сумма
                ks.RemoveAll(k => k == 0);

                if (ks.Count == 0)
                {
                    output.Add("Не введены коэффициенты");
                    return output;
                }
                // Each original coefficient gets a shifted copy k + kv. The bound l is captured
                // before the loop, so new entries are not shifted again. Example: ks {2, 5} with
                // kv 1 gives {2, 5, 3, 6}.
                if (kv != 0)
                    for (int i = 0, l = ks.Count; i < l; i++)
                        ks.Add(ks[i] + kv);
                // A shifted copy becomes 0 when k equals -kv, so zeros are removed a second time.
                ks.RemoveAll(k => k == 0);
                if (ks.Count == 1)
                {
                    output.Add("Укажите не менее 2 коэффициентов");
                    return output;
                }
                // Ascending order means every pair below has ks[k1] <= ks[k2], so the smaller
                // coefficient is always printed first.
                ks.Sort();
                //перебираем комбинации
                List<int[]> ints = new List<int[]>();
                for (int k1 = 0; k1 < ks.Count - 1; k1++)
                    for (int k2 = k1 + 1; k2 < ks.Count; k2++)
                    {
                        ints.AddRange(ComputeVariant(sum, ks[k1], ks[k2]));
                    }
                // Index 4 holds a1 + a2, so variants with the fewest items come first. List.Sort
                // is unstable, so the order among equal totals is not fixed.
                ints.Sort((a, b) => a[4].CompareTo(b[4]));
                for (int i = 0; i < ints.Count; i++)
                    output.Add($"{ints[i][0]} x {ints[i][1]} + {ints[i][2]} x {ints[i][3]}");
                if (output.Count == 0)
                    output.Add("Нет вариантов для этих множителей");
                return output;
            }
        }

        /// <summary>
        /// Tries every a2 from 0 to sum / k2 and keeps those where the remainder divides evenly by
        /// k1. Trace for sum 10, k1 2, k2 3: a2 0 gives a1 5, kept as {2, 5, 3, 0, 5}; a2 1 and 2
        /// are skipped; a2 3 leaves 1, which 2 does not divide. A sum of 0 yields one variant with
        /// both counts 0.
        /// </summary>
        private static List<int[]> ComputeVariant(int sum, int k1, int k2)
        {
            List<int[]> result = new List<int[]>();
            int ma2 = sum / k2;
            for (int a2 = 0; a2 < ma2 + 1; a2++)
            {
                if (a2 != 1 && a2 != 2 && (sum - (a2 * k2)) % k1 == 0)
                {
                    int a1 = (sum - (a2 * k2)) / k1;
                    if (a1 != 1 && a1 != 2)
                        result.Add(new[] { k1, a1, k2, a2, a1 + a2 });
                }
            }
            return result;
        }
    }
}
