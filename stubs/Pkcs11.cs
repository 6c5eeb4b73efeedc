// Stand-in for Net.Sf.Pkcs11, the PKCS#11 wrapper that NorlaLio.EidClass was written against; no registry serves it.
// Only the members EidClass calls, handed on to NuGet's Pkcs11Interop, which loads the real PKCS#11 module.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using Net.Sf.Pkcs11.Objects;

namespace Net.Sf.Pkcs11.Wrapper
{
    /// <summary>
    /// Only two attribute types are named here, and others such as the value are reached by casting
    /// Pkcs11Interop's number, while the library's own enum names the full PKCS#11 attribute set.
    /// </summary>
    public enum CKA : ulong
    {
        CKA_CLASS = 0,
        CKA_LABEL = 3
    }
}

namespace Net.Sf.Pkcs11.Objects
{
    public class P11Attribute
    {
        public Net.Sf.Pkcs11.Wrapper.CKA Type { get; private set; }

        public P11Attribute(Net.Sf.Pkcs11.Wrapper.CKA type)
        {
            Type = type;
        }
    }

    public class ByteArrayAttribute : P11Attribute
    {
        public byte[] Value;

        public ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA type) : base(type)
        {
        }

        // A label is kept as its bytes; as text it reads as UTF-8.
        public override string ToString()
        {
            return Value == null ? null : Encoding.UTF8.GetString(Value);
        }
    }

    public class P11Object
    {
    }

    public class Data : P11Object
    {
        public ByteArrayAttribute Label = new ByteArrayAttribute(Net.Sf.Pkcs11.Wrapper.CKA.CKA_LABEL);
        public ByteArrayAttribute Value = new ByteArrayAttribute((Net.Sf.Pkcs11.Wrapper.CKA)CKA.CKA_VALUE);
    }
}

namespace Net.Sf.Pkcs11
{
    public class Module : IDisposable
    {
        private static readonly Pkcs11InteropFactories Factories = new Pkcs11InteropFactories();
        private readonly IPkcs11Library library;

        private Module(IPkcs11Library library)
        {
            this.library = library;
        }

        public static Module GetInstance(string path)
        {
            return new Module(Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, path, AppType.MultiThreaded));
        }

        public Slot[] GetSlotList(bool tokenPresent)
        {
            return library.GetSlotList(tokenPresent ? SlotsType.WithTokenPresent : SlotsType.WithOrWithoutTokenPresent)
                .Select(slot => new Slot(slot)).ToArray();
        }

        public void Dispose()
        {
            library.Dispose();
        }

        internal static IObjectAttribute ToNative(P11Attribute attribute)
        {
            byte[] value = ((ByteArrayAttribute)attribute).Value;
            // CK_ULONG is as wide as the platform's long, while callers give the class as a 4-byte int.
            if (attribute.Type == Net.Sf.Pkcs11.Wrapper.CKA.CKA_CLASS)
                return Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, value.Length == 4 ? BitConverter.ToUInt32(value, 0) : BitConverter.ToUInt64(value, 0));
            return Factories.ObjectAttributeFactory.Create((ulong)attribute.Type, value);
        }
    }

    public class Slot
    {
        public Token Token { get; private set; }

        internal Slot(ISlot slot)
        {
            Token = new Token(slot);
        }
    }

    public class Token
    {
        private readonly ISlot slot;

        internal Token(ISlot slot)
        {
            this.slot = slot;
        }

        public Session OpenSession(bool readOnly)
        {
            return new Session(slot.OpenSession(readOnly ? SessionType.ReadOnly : SessionType.ReadWrite));
        }
    }

    public class Session : IDisposable
    {
        private readonly ISession session;

        internal Session(ISession session)
        {
            this.session = session;
        }

        public void FindObjectsInit(P11Attribute[] attributes)
        {
            session.FindObjectsInit(attributes.Select(Module.ToNative).ToList());
        }

        public P11Object[] FindObjects(int max)
        {
            List<P11Object> found = new List<P11Object>();
            foreach (IObjectHandle handle in session.FindObjects(max))
            {
                List<IObjectAttribute> values = session.GetAttributeValue(handle, new List<CKA> { CKA.CKA_CLASS, CKA.CKA_LABEL, CKA.CKA_VALUE });
                if (values[0].GetValueAsUlong() != (ulong)CKO.CKO_DATA)
                {
                    // An object that is not a data object comes back as a bare P11Object with none
                    // of its attributes read, where the library builds a typed object for it, such
                    // as a certificate or a key.
                    found.Add(new P11Object());
                    continue;
                }
                Data data = new Data();
                data.Label.Value = values[1].GetValueAsByteArray();
                data.Value.Value = values[2].GetValueAsByteArray();
                found.Add(data);
            }
            return found.ToArray();
        }

        public void FindObjectsFinal()
        {
            session.FindObjectsFinal();
        }

        // Closes the session on the token.
        public void Dispose()
        {
            session.Dispose();
        }
    }
}
