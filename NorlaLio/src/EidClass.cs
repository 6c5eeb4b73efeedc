using System;

using Net.Sf.Pkcs11;
using Net.Sf.Pkcs11.Wrapper;
using Net.Sf.Pkcs11.Objects;
using System.IO;

namespace NorlaLio
{
    /// <summary>
    /// Reads the holder's fields and photo from the first card reader slot holding a token, through
    /// a PKCS#11 module.
    /// </summary>
    public class EidClass
    {
        public Exception LastException;
        private Module m = null;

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
        /// Used when GetData or GetFile loads the module lazily without Init having been called.
        /// </summary>
        private String mFileName = "beidpkcs11.dll";

        public void Init(String pstrFileName)
        {
            mFileName = pstrFileName;
            // A module that is already loaded is released before the new one is loaded.
            Dispose();
            m = Module.GetInstance(mFileName);
        }
        public void Dispose()
        {
            if (m != null)
            {
                m.Dispose();
                m = null;
            }
        }
        public EidClass()
        {
        }
        public String ReadInfo()
        {
            String strValue;

            Name = GetData("surname");
            // Joined with a space and trimmed, so an empty third initial leaves no trailing space.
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
            strValue = "";

            // Always returns an empty string; the results go into the public fields.
            return strValue;
        }

        public String GetData(String label)
        {
            String strValue = "";

            // Loads the module lazily, so GetData also works after ReadInfo or Dispose has set it
            // to null.
            if (m == null)
                m = Module.GetInstance(mFileName);
            try
            {
                Slot[] slots = m.GetSlotList(true);
                if (slots.Length > 0)
                {
                    Slot slot = slots[0];
                    Session sess = slot.Token.OpenSession(true);

                    ByteArrayAttribute attr = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_CLASS);

                    // Class value 0 as four bytes, matched together with the label to select data
                    // objects.
                    attr.Value = System.BitConverter.GetBytes(0);

                    ByteArrayAttribute attr2 = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_LABEL);

                    attr2.Value = System.Text.Encoding.UTF8.GetBytes(label);

                    sess.FindObjectsInit(new P11Attribute[] { attr, attr2 });
                    P11Object[] o = sess.FindObjects(50);
                    // Walks the matches from last to first, so the value kept is that of the first
                    // object returned.
                    for (int x = o.Length; x > 0; x--)
                    {
                        Data d = (o[x - 1] as Data);

                        // This overwrites the parameter, which is not used again after the search.
                        label = d.Label.ToString();
                        if (label != null) Console.WriteLine(label);
                        if (d.Value.Value != null)
                        {
                            strValue = System.Text.Encoding.UTF8.GetString(d.Value.Value);
                            Console.WriteLine(strValue);
                        }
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
                // Failures are stored, not thrown, and the result stays empty. The module is
                // released, so the next call loads it again.
                LastException = e;
                Dispose();
            }

            return strValue;
        }

        private byte[] GetFile( String Filename)
        {
            byte[] Value = null;

            if (m == null)
                m = Module.GetInstance(mFileName);
            try
            {
                Slot[] slots = m.GetSlotList(true);
                if (slots.Length > 0)
                {
                    Slot slot = slots[0];
                    Session sess = slot.Token.OpenSession(true);

                    ByteArrayAttribute attr = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_LABEL);
                    attr.Value = System.Text.Encoding.UTF8.GetBytes(Filename);

                    ByteArrayAttribute attr2 = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_CLASS);
                    attr2.Value = System.BitConverter.GetBytes(0);

                    sess.FindObjectsInit(new P11Attribute[] { attr, attr2 });
                    // Only one match is fetched; the photo is expected under a single label.
                    P11Object[] o = sess.FindObjects(1);

                    if (o.Length > 0)
                    {
                        Data d = (o[0] as Data);
                        Value = d.Value.Value;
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
            String strValue = System.Text.Encoding.UTF8.GetString
                  (System.Text.Encoding.Default.GetBytes(s));
            return strValue;
        }
        /// <summary>
        /// Overwrites any existing file at pcFileName with the raw photo bytes; with no card or
        /// no photo nothing is written.
        /// </summary>
        public void GetPicture(String pcFileName)
        {
            Picture = GetFile("PHOTO_FILE");
            if (Picture == null)
                return;
            FileStream f = new FileStream(pcFileName, FileMode.Create);
            BinaryWriter iop = new BinaryWriter(f);
            iop.Write(Picture);
            iop.Close();
        }
    }
}
