/*
 * Holds a single boolean Result value, with no logic of its own.
 */
namespace quameRia.Enderflix.Client.Model
{
    public class HashCheck
    {
        public bool Result { get; set; }
    }
}
