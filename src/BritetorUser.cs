using Newtonsoft.Json;

namespace Obsalin
{
	public class BritetorUser
	{
		public BritetorUser data { get; set; }
	}
}
