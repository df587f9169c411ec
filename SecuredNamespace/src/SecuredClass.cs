using System;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
namespace SecuredNamespace
{
	// PrincipalPermissionAttribute to demand that callers are in the Administrators role
	[PrincipalPermission(SecurityAction.Demand, Role = "Administrators")] 
	// ZoneIdentityPermissionAttribute  to limit access to classes
	[ZoneIdentityPermission (SecurityAction.LinkDemand, Zone =SecurityZone.MyComputer)]
	//PermissionSetAttribute for security action on derived classes
	[PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]

	// SecuredClass class
	public class SecuredClass
	{
		//variable declaration
		private string sComputerName;
		/// <summary>
		/// Read once from CultureInfo.CurrentCulture in the constructor, so a later change of the
		/// thread's culture is not reflected in this value.
		/// </summary>
		private string sCurrencySymbol ;
		/// <summary>
		/// Long date pattern plus a space plus long time pattern, e.g. "dddd, MMMM d, yyyy h:mm:ss
		/// tt" under en-US.
		/// </summary>
		private string sDateTimeFormat ;
		/// <summary>
		/// Text of Environment.OSVersion converted once at construction; it keeps that text even if
		/// the version is later queried differently.
		/// </summary>
		private string sOSVersion;
		
		// constructor
		public SecuredClass() 
		{
			// Returns the computer's name
			this.sComputerName = System.Environment.MachineName;
			// Returns the currency symbol of the currency format pattern
			this.sCurrencySymbol = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
			// Returns the combination of the long DateTime Format of the CurrentCulture.
			this.sDateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern + " " 
									+ CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			// Returns the current operating system information   
			this.sOSVersion = Convert.ToString(System.Environment.OSVersion);
		}
		
		// property that returns ComputerName
		public string ComputerName
		{
			get
			{
				return this.sComputerName;
			}
		}
		
		// property that returns CurrencySymbol
		public string CurrencySymbol 
		{
			get
			{
				return this.sCurrencySymbol;
			}
		}
			
		// Property that returns DateTimeFormat
		public string DateTimeFormat 
		{
			get
			{
				return this.sDateTimeFormat;
			}
		}
	    // property that returns OSVersion
		public string OSVersion 
		{
			get
			{
				return this.sOSVersion;
			}
		}
		
		// Method to display the system information
		public override string ToString()
		{
			// Entries are separated by "\n" only, not Environment.NewLine, and the last entry also
			// ends with "\n".
			return (string.Format("Computer Name: {0}\nOS Version: {1}\nCurrency Symbol: {2}\nDateTime Format: {3}\n", this.sComputerName, this.sOSVersion ,this.sCurrencySymbol, this.sDateTimeFormat));
		}
    }

}
