namespace RendaTro.GameModel
{
    /// <summary>
    /// Pairs a gun id with a shared GunType. The type is held by reference, so changes to it show
    /// in every Gun that uses it.
    /// </summary>
    public class Gun
    {
        public GunType GunType;
        public int GunId;       // Id used to access the right model gun

        public Gun(int gunId, GunType guntype)
        {
            GunId = gunId;
            GunType = guntype;
        }
    }
}
