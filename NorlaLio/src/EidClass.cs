/*
 * Reads labelled data objects from a card, such as surname, address fields and a photo file,
 * through a PKCS#11 library loaded with the Pkcs11 wrapper, and keeps each result in a public
 * field. Every read loads the module on demand if needed, takes the first slot that has a token,
 * opens its own session, searches by label and returns what it found. A failed read sets
 * LastException and releases the module instead of throwing. ReadInfo runs all reads in turn and
 * then releases the module; Init chooses which library file later loads use.
 */
using System;

using Net.Sf.Pkcs11;
using Net.Sf.Pkcs11.Wrapper;
using Net.Sf.Pkcs11.Objects;
using System.IO;

namespace NorlaLio
{
    public class EidClass
    {
        /// <summary>
        /// Set only in the catch blocks and never cleared, so a value here may come from an earlier
        /// call rather than the latest one.
        /// </summary>
        public Exception LastException;
        /// <summary>
        /// Shared by all reads; null means the next GetData or GetFile call loads it again from
        /// mFileName.
        /// </summary>
        private Module module = null;

        /// <summary>
        /// Filled by ReadInfo; a field is empty when its read fails or finds no card, since GetData
        /// then returns an empty string.
        /// </summary>
        public String Name = "";
        public String FirstName = "";
        public String CardNumber = "";
        public String NationalNumber = "";
        public String BirthDate = "";
        public String BirthPlace = "";
        public String Gender = "";
        public String Nationality = "";
        public byte[] Picture;
        public String BeginValidityDate = "";
        public String EndValidityDate = "";
        public String Street = "";
        public String Municipality = "";
        public String ZIPCode = "";
        public String Country = "";

        /// <summary>
        /// Library file used by every on-demand load until Init replaces it.
        /// </summary>
        private String mFileName = "beidpkcs11.dll";

        public void Init(String pstrFileName)
        {
            mFileName = pstrFileName;
            // A module that is already loaded is released before the new one is loaded.
            Dispose();
            module = Module.GetInstance(mFileName);
        }
        public void Dispose()
        {
            if (module != null)
            {
                module.Dispose();
                module = null;
            }
        }
        public EidClass()
        {
        }
        /// <summary>
        /// Each read opens and closes its own session. The return value is always empty, so errors
        /// show only through LastException.
        /// </summary>
        public String ReadInfo()
        {
            Name = GetData("surname");
            // Trim drops the joining space when the second part is empty, for example "A" and ""
            // give "A".
            FirstName = (GetData("firstnames") + " " + GetData("first_letter_of_third_given_name")).Trim();
            CardNumber = GetData("card_number");
            NationalNumber = GetData("national_number");
            BirthDate = GetData("date_of_birth");
            BirthPlace = GetData("location_of_birth");
            Gender = GetData("gender");
            Nationality = GetData("nationality");
            BeginValidityDate = GetData("validity_begin_date");
            EndValidityDate = GetData("validity_end_date");
            Street = GetData("address_street_and_number");
            Municipality = GetData("address_municipality");
            ZIPCode = GetData("address_zip");
            Picture = GetFile("PHOTO_FILE");

            // Each field read reloads the module if it is null; disposing here frees the reader
            // after the whole batch is read (a failed read may have released it already).
            Dispose();

            return "";
        }

        /// <summary>
        /// The module stays loaded after a successful call, until Dispose or a later failure
        /// releases it.
        /// </summary>
        public String GetData(String label)
        {
            String strValue = "";

            if (module == null)
                module = Module.GetInstance(mFileName);
            try
            {
                // When several readers hold a token, only the first slot is read.
                Slot[] slots = module.GetSlotList(true);
                if (slots.Length > 0)
                {
                    Slot slot = slots[0];
                    Session sess = slot.Token.OpenSession(true);

                    ByteArrayAttribute classAttribute = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_CLASS);

                    classAttribute.Value = System.BitConverter.GetBytes(0);

                    ByteArrayAttribute labelAttribute = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_LABEL);

                    labelAttribute.Value = System.Text.Encoding.UTF8.GetBytes(label);

                    sess.FindObjectsInit(new P11Attribute[] { classAttribute, labelAttribute });
                    // Returns at most 50 matches.
                    P11Object[] objects = sess.FindObjects(50);
                    // Walks the matches from last to first, so the value kept is from the lowest
                    // index: with three matches the loop visits 2, 1, 0 and index 0 is assigned
                    // last. A match with a null value leaves the value from a higher index.
                    for (int x = objects.Length; x > 0; x--)
                    {
                        Data data = objects[x - 1] as Data;

                        // The parameter is reused for console output only; the search was already
                        // set up from the original label.
                        label = data.Label.ToString();
                        if (label != null) Console.WriteLine(label);
                        if (data.Value.Value != null)
                        {
                            strValue = System.Text.Encoding.UTF8.GetString(data.Value.Value);
                            Console.WriteLine(strValue);
                        }
                    }

                    sess.FindObjectsFinal();
                    sess.Dispose();
                }
                else
                {
                    // With no card the result is empty and LastException is not set, so this looks
                    // the same as an empty field.
                    Console.WriteLine("No card found\n");
                }
            }
            catch (Exception e)
            {
                // Failures are stored, not thrown, and the result stays empty. The module is
                // released, so the next call loads it again.
                LastException = e;
                Dispose();
            }

            return strValue;
        }

        /// <summary>
        /// Same flow as GetData, but returns the raw bytes of the first match only, or null with no
        /// card, no match or a failure.
        /// </summary>
        private byte[] GetFile( String Filename)
        {
            byte[] Value = null;

            if (module == null)
                module = Module.GetInstance(mFileName);
            try
            {
                Slot[] slots = module.GetSlotList(true);
                if (slots.Length > 0)
                {
                    Slot slot = slots[0];
                    Session sess = slot.Token.OpenSession(true);

                    ByteArrayAttribute labelAttribute = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_LABEL);
                    labelAttribute.Value = System.Text.Encoding.UTF8.GetBytes(Filename);

                    ByteArrayAttribute classAttribute = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_CLASS);
                    classAttribute.Value = System.BitConverter.GetBytes(0);

                    sess.FindObjectsInit(new P11Attribute[] { labelAttribute, classAttribute });
                    P11Object[] objects = sess.FindObjects(1);

                    if (objects.Length > 0)
                    {
                        Data data = objects[0] as Data;
                        Value = data.Value.Value;
                    }
                    sess.FindObjectsFinal();
                    sess.Dispose();
                }
                else
                {
                    Console.WriteLine("No card found\n");
                }
            }
            catch (Exception e)
            {
                LastException = e;
                Dispose();
            }
            return Value;
        }
        private String ConvertUtf8ToString(String s)
        {
            return System.Text.Encoding.UTF8.GetString
                  (System.Text.Encoding.Default.GetBytes(s));
        }
        /// <summary>
        /// Overwrites any existing file at pcFileName with the raw photo bytes; with no card or
        /// no photo nothing is written.
        /// </summary>
        public void GetPicture(String pcFileName)
        {
            // Reads the photo afresh instead of reusing ReadInfo's result, and leaves the module
            // loaded afterwards.
            Picture = GetFile("PHOTO_FILE");
            if (Picture == null)
                return;
            FileStream file = new FileStream(pcFileName, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(Picture);
            writer.Close();
        }
    }
}
