/*
 * A two-way result type. An instance is either a Left holding an L or a Right holding an R;
 * callers test which with IsLeft or IsRight, or read the value as an Option.
 */
namespace Selririx.Moefan.Utils
{
    public abstract class Either<L, R>
    {
        public abstract bool IsLeft();
        public abstract bool IsRight();
        public abstract Option<L> LeftValue();
        public abstract Option<R> RightValue();
    }

    public class Left<L, R> : Either<L, R>
    {
        L value;
        public Left(L value)
        {
            this.value = value;
        }

        public override bool IsLeft()
        {
            return true;
        }

        public override bool IsRight()
        {
            return false;
        }

        /// <summary>
        /// The side that holds the value returns Some and the other side returns None, so reading
        /// the wrong side gives None rather than throwing.
        /// </summary>
        public override Option<L> LeftValue()
        {
            return new Some<L>(value);
        }

        public override Option<R> RightValue()
        {
            return new None<R>();
        }
    }

    public class Right<L, R> : Either<L, R>
    {
        R value;

        public Right(R value)
        {
            this.value = value;
        }

        public override bool IsLeft()
        {
            return false;
        }

        public override bool IsRight()
        {
            return true;
        }

        public override Option<L> LeftValue()
        {
            return new None<L>();
        }

        public override Option<R> RightValue()
        {
            return new Some<R>(value);
        }
    }
}
