using System;

namespace Assets._Network.Codes
{
    /// <summary>Values shared by all players of the match; each change is told to the listeners.</summary>
    public interface IDataBundle
    {
        void addOnChangeEvent(BundleProperty property, Action<BundleProperty, object, Type> onChange);

        int getInt(BundleProperty property, int defaultValue = 0);

        void setInt(BundleProperty property, int value);

        float getFloat(BundleProperty property, float defaultValue = 0f);

        void setFloat(BundleProperty property, float value);
    }
}
