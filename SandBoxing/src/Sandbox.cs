using System;
using System.Security;
using System.Security.Policy;

namespace SandBoxing
{
    /**
     * The Sandbox driver program.
     * 
     * This program accepts a dll as input, executes it in an Appdomain
     * with the Internet permissionset. This program will serve as the
     * driver for the .Net Sandbox approach to address our sensitive code
     * problem.
     */
    class Sandbox
    {
        // Main method - program entry point
        static void Main(string[] args)
        {
            // At least the target assembly path is required because args[0] is read below.
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: Sandbox <assembly>");
                return;
            }

            // create a new appdomain which runs with
            // the allmembershipcondition
            AppDomain domain = AppDomain.CreateDomain("MySandboxAppdomain");
            PolicyLevel level = PolicyLevel.CreateAppDomainLevel();
            AllMembershipCondition allMembership = new AllMembershipCondition();
            PermissionSet permissions = level.GetNamedPermissionSet("Internet");
            PolicyStatement allMemberStatement = new PolicyStatement(permissions);
            CodeGroup group = new UnionCodeGroup(allMembership, allMemberStatement);

            // The root group matches every assembly, so all code loaded into the domain is granted
            // only the Internet permission set.
            level.RootCodeGroup = group;

            // set this domain's policy to the new policy level
            domain.SetAppDomainPolicy(level);

            // extract the args for the target assembly and execute 
            // it with the passed arguments
            string targetAssemblyName = args[0];
            // If only the assembly path is given, this is a zero-length array and the target's
            // entry point receives no arguments.
            string[] targetAssemblyArgs = new string[args.Length - 1];
            Array.Copy(args, 1, targetAssemblyArgs, 0, args.Length - 1);

            // The entry point runs inside the restricted domain, not this one.
            domain.ExecuteAssembly(targetAssemblyName, null, targetAssemblyArgs);
        }

    }
}
