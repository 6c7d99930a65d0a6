/*
 * Returns text for an integer id, reading records from an embedded resource on first use and
 * caching results under a lock. The id, XORed with constants and keyMask, becomes a stream
 * position. There the record holds an optional key, a flagged length header and a body that
 * ByteDecryptor, an optional token XOR and Decompress turn into a string. A header of -2 redirects
 * to another id. checkState gathers caller-frame checks and must reach fixed values, or the result
 * becomes a hex string.
 */
global using TextLookup = LocalizedText;
internal static class LocalizedText
{
   /// <summary>
   /// Null until the first lookup, and again after the cache reaches 1100 entries. The next cache
   /// miss then reopens the resource.
   /// </summary>
   private static System.IO.BinaryReader reader;

   private static byte[] sharedKey;

   /// <summary>
   /// Used only when no shared key exists. A value of -1 means each record stores its own key size.
   /// </summary>
   private static short keyLength;

   private static int checkState;

   /// <summary>
   /// Stays null for an assembly with an empty token, which skips the token XOR pass.
   /// </summary>
   private static byte[] publicKeyToken;

   private static int keyMask;

   private static readonly System.Collections.Generic.Dictionary<int, string> cache = new System.Collections.Generic.Dictionary<int, string>(1100);

   /// <summary>
   /// Other names of DecodeString used across the game.
   /// </summary>
   internal static string Get(int id) => DecodeString(id);
   internal static string byx(int id) => DecodeString(id);
   internal static string GetString(int id) => DecodeString(id);
   internal static string GetName(int id) => DecodeString(id);

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal static string DecodeString(int id)
   {
      // The lock covers the shared reader as well as the cache, since every lookup seeks the same
      // stream.
      lock (cache)
      {
         string text;
         int mask;
         int position;
         byte[] key;
         int header;
         // Repeats only for redirect records, each pass retrying the lookup with the new id.
         while (true)
         {
            if (cache.TryGetValue(id, out text))
            {
               return text;
            }
            if (LocalizedText.reader == null)
            {
               System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
               System.Reflection.Assembly callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
               LocalizedText.checkState = 1610370;
               System.IO.Stream resourceStream = executingAssembly.GetManifestResourceStream("\u2004\u200B\u2001\u2006\u2009\u2001\u2003\u2003\u200A\u2007\u2006\u2001\u2005");
               int frameIndex = 1;
               System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
               LocalizedText.checkState ^= (6470 | frameIndex);
               System.Diagnostics.StackFrame frame = stackTrace.GetFrame(frameIndex);
               frameIndex--;
               System.Reflection.MethodBase methodBase = (frame != null) ? frame.GetMethod() : null;
               LocalizedText.checkState ^= frameIndex + 128;
               System.Type type = (methodBase != null) ? methodBase.DeclaringType : null;
               if (frame == null)
               {
                  LocalizedText.checkState ^= 219315;
               }
               bool unknownCaller = (object)type == (object)typeof(System.RuntimeMethodHandle);
               LocalizedText.checkState ^= 160;
               if (!unknownCaller)
               {
                  unknownCaller = ((object)type == null);
                  if (unknownCaller)
                  {
                     LocalizedText.checkState ^= 219283;
                  }
               }
               if (unknownCaller == (stackTrace != null))
               {
                  LocalizedText.checkState ^= 32;
               }
               LocalizedText.checkState ^= (6502 | frameIndex + 1);
               LocalizedText.reader = new System.IO.BinaryReader(resourceStream);
               // A nonzero length means one key is read here for all records. Zero means the next
               // Int16 sets the per-record key size.
               short sharedKeyLength = (short)(LocalizedText.reader.ReadInt16() ^ unchecked((short)~-~-~-(-~~-~3939)));
               if (sharedKeyLength == 0)
               {
                  LocalizedText.keyLength = (short)(LocalizedText.reader.ReadInt16() ^ unchecked((short)(-~-~~-(-~~-2075))));
               }
               else
               {
                  LocalizedText.sharedKey = LocalizedText.reader.ReadBytes((int)sharedKeyLength);
               }
               callingAssembly = executingAssembly;
               System.Reflection.AssemblyName name = callingAssembly.GetName();
               LocalizedText.publicKeyToken = name.GetPublicKeyToken();
               if (LocalizedText.publicKeyToken != null && LocalizedText.publicKeyToken.Length == 0)
               {
                  LocalizedText.publicKeyToken = null;
               }
               mask = 349375736;
               mask ^= ~unchecked(-(-~~-~-~25498172));
               LocalizedText.keyMask = mask;
               LocalizedText.checkState = ((LocalizedText.checkState & 268435314) ^ 6788);
            }
            else
            {
               mask = LocalizedText.keyMask;
            }
            // Every read for this id starts at this position, so the key, header and body follow
            // it in that order.
            position = id ^ -531277743 ^ mask;
            LocalizedText.reader.BaseStream.Position = position;
            if (LocalizedText.sharedKey != null)
            {
               key = LocalizedText.sharedKey;
            }
            else
            {
               short keySize;
               if (LocalizedText.keyLength == -1)
               {
                  keySize = (short)(LocalizedText.reader.ReadInt16() ^ 5967 ^ position);
               }
               else
               {
                  keySize = LocalizedText.keyLength;
               }
               if (keySize == 0)
               {
                  key = null;
               }
               else
               {
                  key = LocalizedText.reader.ReadBytes((int)keySize);
                  for (int i = 0; i != key.Length; i++)
                  {
                     // Key bytes cycle through keyMask's four bytes from low to high: byte 0 uses
                     // bits 0 to 7, and byte 5 uses bits 8 to 15.
                     key[i] ^= (byte)(LocalizedText.keyMask >> ((i & 3) << 3));
                  }
               }
            }
            header = LocalizedText.reader.ReadInt32() ^ position ^ unchecked(-~-~-~-~~-~-1609457796) ^ mask;
            if (header != -2)
            {
               break;
            }
            byte[] redirect = LocalizedText.reader.ReadBytes(4);
            id = (1609457798 ^ mask);
            // The four redirect bytes fill bits low to high in the order 2, 0, 3, 1. The result is
            // then XORed with the negated mask-derived value.
            id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
         }
         // The top three header bits flag single-byte characters, compression and skipping the
         // cache. The low 29 bits give the stored body length.
         bool isAnsi = (header & -2147483648) != 0;
         bool isCompressed = (header & 1073741824) != 0;
         bool isTransient = (header & 536870912) != 0;
         header &= 536870911;
         byte[] data = ByteDecryptor.Decrypt(key, LocalizedText.reader.ReadBytes(header));
         if ((LocalizedText.publicKeyToken != null) != (LocalizedText.checkState != 1607814))
         {
            for (int i = 0; i < header; i++)
            {
               byte b = LocalizedText.publicKeyToken[i & 7];
               // Each token byte is rotated left by 3 before the XOR: 0x81 becomes 0x0C.
               b = (byte)(b << 3 | b >> 5);
               data[i] ^= b;
            }
         }
         int state = LocalizedText.checkState - 12;
         byte[] bytes;
         int textLength;
         if (!isCompressed)
         {
            bytes = data;
            textLength = header;
         }
         else
         {
            // Compressed bodies begin with the uncompressed length, with bytes ordered 2, 3, 0, 1
            // from low to high. Decompression starts after these four bytes.
            textLength = (data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24);
            bytes = new byte[textLength];
            LocalizedText.Decompress(data, 4, bytes);
         }
         if (isAnsi && state == 1607802)
         {
            char[] chars = new char[textLength];
            for (int j = 0; j < textLength; j++)
            {
               // Each byte maps straight to a char in the range 0 to 255. The other path decodes
               // the bytes as UTF-16 little-endian.
               chars[j] = (char)bytes[j];
            }
            text = new string(chars);
         }
         else
         {
            text = System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
         }
         // Addition binds tighter than the shift, so this adds (127 + (state & 3)) << 5 to state.
         state += 127 + (state & 3) << 5;
         if (state != 1611930)
         {
            text = (id + header ^ 936568 ^ (state & 1293)).ToString("X");
         }
         // Records flagged this way are neither interned nor cached, so every call reads them from
         // the stream again.
         if (!isTransient)
         {
            text = string.Intern(text);
            LocalizedText.cache.Add(id, text);
            if (LocalizedText.cache.Count == 1100)
            {
               // Closing at 1100 entries releases the stream and keys. The cache keeps every
               // string already decoded.
               LocalizedText.reader.Close();
               LocalizedText.reader = null;
               LocalizedText.publicKeyToken = null;
               LocalizedText.sharedKey = null;
            }
         }
         return text;
      }
   }

   private static void Decompress(byte[] source, int offset, byte[] destination)
   {
      int written = 0;
      int flags = 0;
      int bit = 128;
      int total = destination.Length;
      // Each flag byte covers eight items, lowest bit first. A clear bit copies one literal byte,
      // and a set bit reads a two-byte back-reference.
      while (written < total)
      {
         if ((bit <<= 1) == 256)
         {
            bit = 1;
            flags = (int)source[offset++];
         }
         if ((flags & bit) != 0)
         {
            int count = (source[offset] >> 2) + 3;
            // The top six bits plus 3 give the length and the low ten bits give the distance. For
            // example, 0x08 0x05 copies 5 bytes starting 5 back.
            int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
            offset += 2;
            int start = written - distance;
            if (start < 0)
            {
               // A distance past the written output stops decoding, leaving the rest of
               // destination zero.
               return;
            }
            while (--count >= 0 && written < total)
            {
               // Copying one byte at a time lets a reference overlap its own output and repeat a
               // short run.
               destination[written++] = destination[start++];
            }
         }
         else
         {
            destination[written++] = source[offset++];
         }
      }
   }
}
