/*
 * Checks a license by comparing a stored activation code with a hash built from the system drive's
 * volume serial and a 16-hex-digit request code. Main first sets dirname, then GetCodes loads the
 * activation code and request from License.xml, or takes or makes a request in the current user's
 * registry. Control then sets Serial and compares the hash. When the check fails, Main shows the
 * Activation form, which reads Request and Serial and writes the typed code back through Active.
 * On OK, Control runs again, and on success the codes are written to License.xml and the registry
 * request is deleted. Because the static fields are shared, the order dirname, GetCodes, Control,
 * form must hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace CvsActivation
{
    static class Program
    {
        /// <summary>
        /// Filled from the XML by GetCodes or from the form through Active. It is compared in
        /// Control and written back when the license is saved.
        /// </summary>
        private static string activCode = null;
        /// <summary>
        /// Set once in Main before any call that builds the License.xml path.
        /// </summary>
        private static string dirname = null;
        private static RegistryKey rkcu = Registry.CurrentUser;

        /// <summary>
        /// Once valid, it holds 16 hex digits. The form splits it, and it is stored as the Request
        /// attribute.
        /// </summary>
        internal static string Request { get; private set; } = null;
        internal static string Serial { get; private set; } = null;
        /// <summary>
        /// A write-only property, so the form can set the code but never read it.
        /// </summary>
        internal static string Active { set => activCode = value; }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
            // The "Common AppData" value of the Shell Folders key is the base folder, with a
            // subfolder added to it.
            dirname = $"{rk.GetValue("Common AppData")}\\CADnorm";

            // Recherche des codes
            bool isActiv = GetCodes();

            // Contrôle du code
            bool ok = Control();

            rk = null;

            // isActiv is true only when the XML gave both an activation code and a valid request.
            // ok is true only when that code matches the hash.
            if (isActiv && ok)
            {
                // With a first argument of "Cvs", a second argument is needed and must parse as an
                // Int32, or Convert.ToInt32 or the array access throws.
                if (args.Length != 0 && args[0] == "Cvs")
                {
                    rk = rkcu.CreateSubKey(@"Software\FenraVan\CADnorm");
                    rk.SetValue("CvsCode", Convert.ToInt32(args[1]));
                }
                else
                {
                    MessageBox.Show("Licence déjà activée", "CADnorm CVS");
                }
            }
            else
            {
                // If the key under the current user can't be created, the admin message appears
                // and the program exits without showing the form.
                try
                {
                    rk = rkcu.CreateSubKey(@"Software\FenraVan\CADnorm");
                }
                catch
                {
                    MessageBox.Show("Vous devez être connecté en mode administrateur\r\n" +
                        "                        pour pouvoir activer le produit", "CADnorm CVS");
                    return;
                }

                // The constructor reads Request and Serial, so GetCodes and Control must have run
                // first.
                Activation frm = new Activation();
                DialogResult dialog = frm.ShowDialog();

                // Annuler activation CVS
                if (dialog == DialogResult.Cancel && args.Length != 0 && args[0] == "Cvs")
                {
                    // On cancel with "Cvs", -1 is stored as CvsCode.
                    rk.SetValue("CvsCode", -1);
                }

                if (dialog == DialogResult.OK)
                {
                    // Control runs again with the code just typed and reads the disk serial again.
                    if (Control())
                    {
                        // Enregistrement de l'activation
                        try
                        {
                            string filename = dirname + @"\License.xml";
                            if (File.Exists(filename))
                            {
                                // An existing file keeps its other content, and only its Cvs
                                // element is replaced.
                                XElement xml = XElement.Load(filename);
                                if (xml.Element("Cvs") != null)
                                    xml.Element("Cvs").Remove();
                                xml.Add(new XElement("Cvs",
                                        new XElement("Codes",
                                            new XAttribute("Activation", activCode),
                                            new XAttribute("Request", Request))
                                    ));
                                xml.Save(filename);
                            }
                            else
                            {
                                if (!Directory.Exists(dirname))
                                {
                                    Directory.CreateDirectory(dirname);
                                }

                                // Without a file, a new document is written under a fresh root
                                // element holding the same Cvs element.
                                XDocument xml = new XDocument(
                                    new XDeclaration("1.0", "utf-8", "yes"),
                                    new XElement("CADnorm",
                                        new XElement("Cvs",
                                            new XElement("Codes", 
                                                new XAttribute("Activation", activCode), 
                                                new XAttribute("Request", Request)))));
                                
                                xml.Save(filename);
                            }

                            // CADnorm CVS doit être actif
                            if (args.Length != 0 && args[0] == "Cvs")
                            {
                                rk.SetValue("CvsCode", Convert.ToInt32(args[1]));
                            }

                            // Suppression de la valeur Request dans la registry
                            rk = rkcu.OpenSubKey(@"Software\FenraVan\CADnorm\Cvs", true);
                            // The request now lives in the XML, so the registry copy is dropped.
                            // Passing false keeps DeleteValue from throwing if the value is
                            // missing.
                            if (rk != null)
                            {
                                rk.DeleteValue("Request", false);
                            }

                            MessageBox.Show("Licence activée avec succès", "CADnorm CVS");
                        }
                        catch
                        {
                            // Any exception while saving, not only an access error, shows this
                            // message and exits.
                            MessageBox.Show("Vous devez être connecté en mode administrateur\r\n" +
                            "                        pour pouvoir activer le produit", "CADnorm CVS");
                            return;
                        }
                    }
                    else
                    {
                        // Annuler activation CVS
                        if (args.Length != 0 && args[0] == "Cvs")
                        {
                            // A wrong code with "Cvs" also sets CvsCode to -1.
                            rk.SetValue("CvsCode", -1);
                        }

                        MessageBox.Show("Code d'activation non valide", "CADnorm CVS");
                    }
                }
            }

            // rk may refer to the CADnorm key or to its Cvs subkey, depending on which branch ran.
            if (rk != null) rk.Close();
        }


        // Rechercher les codes de requette et d'activation
        private static bool GetCodes()
        {
            // Priorité au fichier utilisateur, puis generic
            string filename = dirname + @"\License.xml";

            // The XML file is checked before the registry.
            if (File.Exists(filename))
            {
                XElement xml = XElement.Load(filename);
                XElement xcvs = xml.Element("Cvs");
                XElement xcodes = xcvs?.Element("Codes");
                string code = xcodes?.Attribute("Activation")?.Value;
                if (!string.IsNullOrEmpty(code))
                {
                    // activCode is kept even when the request that follows is invalid. Control
                    // will then fail with it.
                    activCode = code;
                    code = xcodes.Attribute("Request")?.Value;
                    if (IsValidCode(code))
                    {
                        Request = code;
                        return true;
                    }
                }
            }

            // CreateSubKey opens the key if it exists, so a request stored by an earlier run is
            // reused.
            RegistryKey rk = rkcu.CreateSubKey(@"Software\FenraVan\CADnorm\Cvs");
            Request = (string)rk.GetValue("Request");
            if (!IsValidCode(Request))
            {
                // Each Next returns 0x1000 to 0xFFFE, which is always four hex digits, so the four
                // values join into exactly 16 characters.
                Random rnd = new Random();
                Request = string.Format("{0:X}{1:X}{2:X}{3:X}",
                                rnd.Next(0x1000, 0xffff), rnd.Next(0x1000, 0xffff),
                                rnd.Next(0x1000, 0xffff), rnd.Next(0x1000, 0xffff));
                rk.SetValue("Request", Request);
            }
            // It also returns false here when the XML gave an activation code but no valid
            // request.
            return false;
        }

        //Get the serial number of the disk /HD
        private static string GetSerial()
        {
            string serial = string.Empty;
            // This is the drive letter of the system folder, e.g. "C" from C:\Windows\system32, or
            // "C", the system drive, where the system folder is empty (as under Mono).
            string hd = Environment.SystemDirectory == ""
                ? "C" : Environment.SystemDirectory.Substring(0, 1);

            // Walks from each disk drive to its partitions and then to their logical disks,
            // keeping only the one named like "C:".
            ManagementObjectSearcher objSearcher
                = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject queryObj in objSearcher.Get())
            {
                foreach (ManagementObject disk in queryObj.GetRelated("Win32_DiskPartition"))
                {
                    foreach (ManagementObject partition in disk.GetRelated("Win32_LogicalDisk"))
                    {
                        if (partition["Name"].ToString() != hd + ":") continue;

                        foreach (char c in partition["VolumeSerialNumber"].ToString().ToCharArray())
                        {
                            // Each character's code times 9, in hex. The character '1' (49) gives
                            // 441, which is "1B9".
                            serial += string.Format("{0:X}", (int)c * 9);
                        }
                        // The result is padded with zeros on the right or cut to exactly 16
                        // characters.
                        int n = serial.Length;
                        if (n < 16)
                        {
                            for (int i = 0; i < 16 - n; i++)
                            {
                                serial += "0";
                            }
                        }
                        else
                        {
                            serial = serial.Substring(0, 16);
                        }
                        return serial;
                    }
                }
            }
            // Used when no logical disk matches the system drive letter.
            return "67FD6E804955A1AC";
        }

        // Contrôle des codes
        private static bool Control()
        {
            // The request is checked before GetSerial runs, so Serial stays unset when the request
            // is bad.
            if (!IsValidCode(Request))
            {
                MessageBox.Show("Code de requête non valide");
                return false;
            }

            Serial = GetSerial();

            if (!IsValidCode(Serial))
            {
                MessageBox.Show("Numéro de série non valide");
                return false;
            }

            string KEY = "<LICENSE_HASH_KEY>";
            // Because the == comparison is case-sensitive, the code must be typed in uppercase hex
            // to match.
            return activCode == GetHash(KEY + Serial + Request);
        }

        private static bool IsValidCode(string s)
        {
            // Any 16 hex digits fit in 64 bits, so this accepts 16 hex characters in either case.
            return s != null && s.Length == 16 && long.TryParse(s, 
                    System.Globalization.NumberStyles.HexNumber, null, out _);
        }

        private static string GetHash(string input)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("X2"));
                }
                // The 32 bytes become 64 uppercase hex characters. Only the first 16, from the
                // first 8 bytes, are kept.
                return builder.ToString().Substring(0, 16);
            }
        }
    }

}
