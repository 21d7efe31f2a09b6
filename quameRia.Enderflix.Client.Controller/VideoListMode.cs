/*
 * Declares the two list modes, Normal and Search.
 */
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Controller
{
	public enum VideoListMode
	{
		Normal,
		Search
	}
}
