/*
 * Declares an Editor subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace TalroRen
{
    public class BorderlessEditor : Editor
    {
    }
}
