using System.Collections.Generic;

namespace WordSearchAssistant.classes
{
    /// <summary>
    /// One board vertex: its four letters, a multiplier string, and the indices of the vertices it
    /// connects to.
    /// </summary>
    public class GraphElGraal
    {
        public List<string> Letters { get; set; } //[l1, l2, l3, l4] - всегда список из четырех букв
        public string Mult { get; set; } //"3, 1, 1, 1" - множитель
        public int[] Neighbors { get; set; } //{1, 3, 5, 7} - список индексов связанных вершин (количество соседей может быть от 1 до 7)

        public GraphElGraal(List<string> letters, string mult, int[] neighbors)
        {
            Letters = letters;
            Mult = mult;
            Neighbors = neighbors;
        }
    }
}
