/// <summary>
/// Decrypts data in place and returns the same array. Each byte is XORed with key[1], with the
/// previous encrypted byte plus 3, and with one byte from a linear congruential generator seeded
/// from key[0], key[2] and the length. Each generator step feeds two bytes, so key needs at least
/// three bytes.
/// </summary>
internal static class ByteDecryptor
{
   public static byte[] Decrypt(byte[] key, byte[] data)
   {
      byte keyByte = key[1];
      int length = data.Length;
      byte previous = (byte)(length + 11 ^ keyByte + 7);
      uint seed = (uint)(key[0] | key[2] << 8) + (uint)((uint)previous << 3);
      ushort random = 0;
      for (int i = 0; i < length; i++)
      {
         if ((i & 1) == 0)
         {
            seed = seed * 214013u + 2531011u;
            random = (ushort)(seed >> 16);
         }
         byte randomByte = (byte)random;
         random >>= 8;
         byte current = data[i];
         data[i] = (byte)(current ^ (int)keyByte ^ previous + 3 ^ (int)randomByte);
         previous = current;
      }
      return data;
   }
}
