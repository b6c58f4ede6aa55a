/*
 * Pairs a setting value with an IsLocked flag. Both constructors leave IsLocked false, and the
 * empty one leaves Value at default(T).
 */
namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    public class Lockable<T>
    {
        public bool IsLocked { get; set; }

        public T Value { get; set; }

        public Lockable()
        {
        }

        public Lockable(T value)
        {
            Value = value;
        }
    }
}
