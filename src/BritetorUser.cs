/*
 * Envelope whose data property receives the user record nested under a JSON "data" key.
 */
using Newtonsoft.Json;

namespace Obsalin
{
	public class BritetorUser
	{
		public BritetorUserData data { get; set; }
	}
}
