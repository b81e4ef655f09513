/*
 * A bindable pair of values, an angle and an active flag, each raising change notification through
 * SetProperty.
 */
namespace zalbeNia
{
    public class LineVm : ObservableObject
    {
        private double angle;
        private bool active;
        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                SetProperty(ref angle, value);
            }
        }
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                SetProperty(ref active, value);
            }
        }

    }
}
