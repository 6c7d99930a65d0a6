using Microsoft.Xna.Framework;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class BulletPoolTests
    {
        const float Frame = 1f / 60f;

        /// <summary>
        /// The pool as InGameScene makes it, over the bullet tables the loader's stage 19 fills
        /// (that stage is computed in code and reads no content).
        /// </summary>
        static BulletPool NewPool()
        {
            GameAssets.LoadStage(null, 19);
            return new BulletPool(100);
        }

        [Fact]
        public void AShotFliesItsTypesRangeFrameByFrameThenItsSlotIsReused()
        {
            BulletPool pool = NewPool();
            float range = GameAssets.ObjectRanges[(int)BulletType.Bullet];

            Bullet shot = pool.AddRifleBullet(new Vector3(0f, 1f, 0f), Vector3.UnitX, 0f, null);

            Assert.Same(pool.Bullets[0], shot);
            Assert.Equal(new Vector3(0f, 0.5f, 0f), shot.Position);
            int frames = 0;
            while (shot.IsActive && frames < 1000)
            {
                Assert.Equal(frames >= GameAssets.ObjectFrameCounts[(int)BulletType.Bullet], shot.IsReadyTeamAttackBullet);
                pool.Update(Frame);
                frames++;
            }
            // A rifle shot moves 6 units a frame; its range of 70 (stage 19's table) ends it in
            // frame 12, at 72, and it moves no more.
            Assert.Equal((70f, 12), (range, frames));
            Assert.Equal(72f, shot.Position.X, 3);
            Assert.Equal(72f, shot.Age, 3);
            pool.Update(Frame);
            Assert.Equal(72f, shot.Position.X, 3);

            Bullet next = pool.AddShotgunBullet(Vector3.Zero, Vector3.UnitZ, 0f, null);
            Assert.Same(shot, next);
            Assert.Equal((BulletType.BmpFrnBullet, 0f, 0), (next.BulletType, next.Age, next.Frame));
        }

        [Fact]
        public void AFullPoolGrowsByOneForTheNextShot()
        {
            BulletPool pool = NewPool();
            for (int i = 0; i < 100; i++)
            {
                pool.AddRifleBullet(Vector3.Zero, Vector3.UnitX, 0f, null);
            }

            Bullet extra = pool.AddRifleBullet(Vector3.Zero, Vector3.UnitX, 0f, null);

            Assert.Equal(101, pool.Bullets.Count);
            Assert.Same(pool.Bullets[100], extra);
            Assert.All(pool.Bullets, b => Assert.True(b.IsActive));
        }
    }
}
