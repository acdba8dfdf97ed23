/*
 * Holds the raw text for a target sum, six coefficients and a Kvideo value. Karas.FindCombinations
 * parses these itself, treating empty strings as absent and unparsable text as zero.
 */
namespace WordSearchAssistant.classes
{
    public class KarasInput
    {
        public string Sum { get; set; }
        public string K1 { get; set; }
        public string K2 { get; set; }
        public string K3 { get; set; }
        public string K4 { get; set; }
        public string K5 { get; set; }
        public string K6 { get; set; }
        public string Kvideo { get; set; }

        public KarasInput(string sum, string k1, string k2, string k3,
        string k4, string k5, string k6, string kvideo)
        {
            Sum = sum;
            K1 = k1;
            K2 = k2;
            K3 = k3;
            K4 = k4;
            K5 = k5;
            K6 = k6;
            Kvideo = kvideo;
        }
    }
}
