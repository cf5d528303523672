/*
 * Encrypts a password given on construction with Crypto.EncryptStringAES and Program.sharedSecret,
 * then prints the result to the console between colored banner and status lines; all of the work
 * happens inside the constructor.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Evteno
{
    class pGenerator
    {
        private void WelcomeScreen()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("");
            Console.WriteLine(a.ᝮᜟ);
            Console.WriteLine(a.ᝰᜟ);
            Console.WriteLine("");
            Console.ResetColor();        
        }

        public pGenerator(string nonEncryptedPassword)
        {
            string encPassword = string.Empty;

            WelcomeScreen();
            Console.ForegroundColor = ConsoleColor.White;
            Console.Write(a.lao);
            try
            {
                // The loop makes up to 20 attempts and stops at the first result that contains
                // none of "/", "+", "-" or a.គᜟ; if all 20 contain one of them, the last result is
                // kept and still printed.
                for (int i = 0; i < 20; i++)
                {
                    encPassword = Crypto.EncryptStringAES(nonEncryptedPassword, Program.sharedSecret);
                    if ((!encPassword.Contains(a.គᜟ)) && (!encPassword.Contains("/")) && (!encPassword.Contains("+")) && !(encPassword.Contains("-")))
                        break;    
                }                
            }
            catch (Exception e)
            {
                // If the first call throws, encPassword stays empty and the failure branch below
                // runs; if a later call throws, the earlier result is still printed after this
                // error.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(a.ងᜟ);
                Console.WriteLine(a.ឆᜟ + e.Message);
                Console.ResetColor();
            }

            if (!string.IsNullOrEmpty(encPassword))
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine(a.ឈᜟ);
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine("");
                Console.Write(a.ដᜟ);
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(encPassword);
                Console.ResetColor();
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(a.ឌᜟ);
                Console.ResetColor();
            }                       
        }
    }
}
