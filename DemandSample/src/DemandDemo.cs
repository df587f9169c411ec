/*
 * Switches the application domain to Windows principals, prints the current user's name and
 * Administrators membership, then constructs a SecuredClass and prints its string form.
 */
using System;
using System.Runtime.CompilerServices;
using SecuredNamespace;
using System.Threading;
using System.Security.Principal;

namespace DemandSample
{
	class DemandDemo
	{
		static void Main(string[] args) 
		{ 
			AppDomain myDomain = AppDomain.CurrentDomain;
			// Must precede reading Thread.CurrentPrincipal, so that the thread's principal
			// reflects the Windows account.
			myDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
			Console.WriteLine("Current User:" + Thread.CurrentPrincipal.Identity.Name);
			Console.WriteLine("Is Administrator: " + Thread.CurrentPrincipal.IsInRole("Administrators").ToString());
			SecuredClass MySecuredClass = new SecuredClass();
			Console.WriteLine(MySecuredClass.ToString());
		}
	}
}
