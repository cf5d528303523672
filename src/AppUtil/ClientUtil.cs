/*
 * Prompts on the console and reads one reply line per call; the numeric readers return their
 * default only when the reply is empty or input has ended.
 */
using System;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;

using VimApi;
using VimApiVmodl;

using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace AppUtil {
   public class ClientUtil {
      private AppUtil _ci;

      public ClientUtil(AppUtil ci) {
         _ci = ci;
      }

      public int getIntInput(String prompt, int defaultVal) {
         String input = getStrInput(prompt);
         if (input == null || input.Length == 0) {
            return defaultVal;
         }
         // A non-numeric reply makes Int32.Parse throw FormatException, and a value outside the
         // int range throws OverflowException; long.Parse below behaves the same way.
         return Int32.Parse(input);
      }

      public long getLongInput(String prompt, long defaultVal) {
         String input = getStrInput(prompt);
         if (input == null || input.Length == 0) {
            return defaultVal;
         }
         return long.Parse(input);
      }

      public String getStrInput(String prompt) {
         Console.Write(prompt);
         TextReader reader = Console.In;
         return reader.ReadLine();
      }

      public void LogException(Exception e) {
         if (e.GetType() == typeof(SoapException)) {
         } else {
         }
      }
   }
}
