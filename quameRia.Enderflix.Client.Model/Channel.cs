/*
 * Plain data holder for a channel's id, name, description and image URL, with no behavior.
 */
namespace quameRia.Enderflix.Client.Model
{
    public class Channel
    {
        public string Id { get; set; }
        
        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageUrl { get; set; }
    }
}
