/*
 * A Label with an extra Lines value, which the class itself only stores.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using Xamarin.Forms;

    public class MultilineLabel : Label
    {
        public int Lines { get; set; }
    }
}
