/*
 * Static front end that forwards purchase and restore requests to one IIAP agent, which Init must
 * set first.
 */
using UnityEngine;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace NorriLix
{
	public class IAP
	{
		
		static IIAP agent;	
		
		public static void Init(IIAP agent) {
			IAP.agent = agent;
		}
		
		public static Task<AgentResponse> Purchase( string productId ) {
			return agent.Purchase(productId);
		}
		
		public static void Restore() {
			agent.Restore();
		}
		
	}
}
