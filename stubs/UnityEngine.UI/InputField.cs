// Stand-in for the engine's legacy InputField (UnityEngine.UI): src only checks for the type; it holds its text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
    }
}
