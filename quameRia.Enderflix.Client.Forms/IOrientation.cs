/*
 * Orientation is read from a cell's binding context by VideoTemplateSelector.
 */
namespace quameRia.Enderflix.Client.Forms
{
    public interface IOrientation
    {
        Orientation Orientation { get; set; }
    }
}
