/*
 * One cell of Field's grid graph: its letter, a bonus mark that Field sets to "", c3, c2, x3 or
 * x2, and the indexes of the cells it touches.
 */
namespace WordSearchAssistant.classes
    {
    internal class GraphEl
        {
        public string letter { get; set; }
        public string mult { get; set; }
        public int[] neighbors { get; set; }

        public GraphEl(string letter, string mult, int[] neighbors)
            {
            this.letter = letter;
            this.mult = mult;
            this.neighbors = neighbors;
            }
        }
    }
