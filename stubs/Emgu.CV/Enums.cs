// Stands in for Emgu.CV, which NuGet does not serve here: the enums and colour type Support uses.
namespace Emgu.CV.CvEnum
{
    public enum Inter
    {
        Linear
    }

    public enum TemplateMatchingType
    {
        CcoeffNormed
    }
}

namespace Emgu.CV.Structure
{
    /// <summary>One channel of brightness.</summary>
    public struct Gray
    {
    }
}
