/*
 * Base classes for bindable objects. NotifyPropertyBase raises PropertyChanged. ViewModelBase adds
 * a settable WindowX property holding a window reference. ObservableObject adds nothing of its
 * own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace zalbeNia
{
    /// <summary>
    /// 属性变更通知基类（Dto、控件VM）
    /// </summary>
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已变更（不传名称时取调用者名称）
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 设置字段值，值有变化时通知
        /// </summary>
        public bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Values that are equal under the type's default comparer leave the field untouched,
            // raise no event and return false. CallerMemberName fills in the property name, so a
            // setter can simply call SetProperty(ref field, value).
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// 页面/窗口ViewModel基类
    /// </summary>
    public class ViewModelBase : NotifyPropertyBase
    {
        /// <summary>
        /// 所属窗口（弹窗Owner、Dispatcher）
        /// </summary>
        public Window WindowX { get; set; }

        public ViewModelBase()
        {
        }
    }

    /// <summary>
    /// 画布（RichCanvas）ViewModel基类
    /// </summary>
    public class ObservableObject : NotifyPropertyBase
    {
    }
}
