/*
 * Extends SecuredClass by capturing the current culture's display name once, at construction, and
 * exposing it through Language and ToString.
 */
namespace InheritedSecuredNamespace {
   using System;
   using System.Globalization;
   using SecuredNamespace;

   // Inherits from SecuredClass
   public class InheritedSecuredClass: SecuredClass {
      private string sLanguage;

      public InheritedSecuredClass() {
         // Get the current culture information.
         sLanguage = CultureInfo.CurrentCulture.DisplayName;
      }

      public String Language {
         get {
            return sLanguage;
         }
      }

      public override string ToString() {
         // Base class text comes first, then the language on a new line.
         return String.Format("{0}\nLanguage: {1}", base.ToString(),
                               sLanguage);
      }
   }
}
