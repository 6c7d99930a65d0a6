/*
 * Abstract base holding a 2D location; assigning Location stores it and then calls the overridable
 * DoLocationChanged hook, while both constructors set the field directly and skip the hook.
 */
using Microsoft.Xna.Framework;

namespace RendaTro.Engine2D
{
    public abstract class Entity
    {
        protected Vector2 mLocation;

        public Vector2 Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                mLocation = value;
                DoLocationChanged();
            }
        }

        public Entity()
        { 
            mLocation = new Vector2(); 
        }

        public Entity(Vector2 location) 
        { 
            mLocation = location; 
        }

        public virtual void DoLocationChanged()
        { 
        }
    }
}
