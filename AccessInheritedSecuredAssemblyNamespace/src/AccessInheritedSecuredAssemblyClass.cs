/*
 * Prints the Windows user running the program and whether it is in the Administrators role, then
 * constructs the aliased secured class and prints it.
 */
using System;

using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Threading;

using Secured = InheritedSecuredNamespace.InheritedSecuredClass;

namespace AccessInheritedSecuredAssemblyNamespace
{
		class AccessInheritedSecuredAssemblyClass
		{
				static void Main(string[] args)
				{
						AppDomain current = AppDomain.CurrentDomain;

						// This must come before the first read of Thread.CurrentPrincipal, because
						// that read attaches the principal; the policy makes it a WindowsPrincipal
						// for the process account.
						current.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

						Console.WriteLine("Current User:" +
						    Thread.CurrentPrincipal.Identity.Name);

						Console.WriteLine("Is Administrator: " +
						    Thread.CurrentPrincipal.IsInRole(
						    "Administrators").ToString());

						Secured secured = new Secured();

						Console.WriteLine(secured.ToString());

				}
		}
}
