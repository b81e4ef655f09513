/*
 * Models one node of a tri-state checkbox tree. Setting IsChecked pushes a definite value down to
 * every descendant and then recomputes each ancestor from its children, so a parent is true or
 * false only when all its children agree and null otherwise. AppendChildNode sets Parent before
 * assigning the child's state, so the parent is updated at once. A node's CheckAll callback
 * reports when the node becomes unchecked or mixed, and when a root becomes fully checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace zalbeNia.ViewModel.ControlVM
{
    public class CheckBoxTreeVm : NotifyPropertyBase
    {
        public int Port { get; set; }
        public int HubId { get; set; }
        public int Id { get; set; }
        public int Level { get; set; }
        public bool IsLeaf { get; set; }
        public CheckBoxTreeVm Parent { get; set; }
        public System.Nullable<bool> _isChecked;
        public List<CheckBoxTreeVm> Children { get; set; }
        public string NodeName { get; set; }
        public System.Nullable<bool> IsChecked
        {
            get { return this._isChecked; }
            // Every assignment propagates both down and up; writing _isChecked directly changes
            // the state without propagation or notification.
            set { this.SetIsChecked(value, true, true); }
        }
        public CheckAllHandler CheckAll;

        public CheckBoxTreeVm(string name)
        {
            this.NodeName = name;
            this.Children = new List<CheckBoxTreeVm>();
        }

        public CheckBoxTreeVm()
        {
            this.Children = new List<CheckBoxTreeVm>();
        }

        public void AppendChildNode(CheckBoxTreeVm children, System.Nullable<bool> isChecked = null)
        {
            this.Children.Add(children);
            children.Parent = this;
            // An omitted state is null, which equals a new child's initial value, so nothing
            // propagates until a definite state is given.
            children.IsChecked = isChecked;
        }

        void SetIsChecked(System.Nullable<bool> value, bool checkedChildren, bool checkedParent)
        {
            var b = this._isChecked;
            var c = value;
            // 如果和原值一样，啥也不做
            if (b == c) return;

            this._isChecked = value;
            //处理子节点
            if (checkedChildren && value != null && Children != null)
            {
                // Children are told not to update their parent, so the parent is not recomputed
                // once per child while it is itself changing.
                Children.ForEach(ch => ch.SetIsChecked(value, true, false));
            }

            // 处理父节点
            if (checkedParent && Parent != null)
            {
                Parent.CheckParentCheckState();
            }
            if (checkedParent)
            {
                var val = _isChecked;
                if (val == false || !_isChecked.HasValue)
                {
                    // Fires for any node in the upward chain that ends unchecked or mixed.
                    CheckAll?.Invoke(false);
                }
                else
                {
                    if (_isChecked == true)
                    {
                        if (Parent == null)
                        {
                            // Only a root that becomes fully checked reports true; inner nodes
                            // report nothing on true.
                            CheckAll?.Invoke(true);
                        }
                    }
                }
            }
            OnPropertyChanged("IsChecked");
        }

        void CheckParentCheckState()
        {
            System.Nullable<bool> val = null;
            // Takes the first child's state and drops to null at the first child that differs. For
            // example, [true, true] gives true and [true, false, true] gives null; with no
            // children the result stays null.
            for (int i = 0; i < Children.Count(); i++)
            {
                System.Nullable<bool> v = Children[i].IsChecked;
                if (i == 0)
                {
                    val = v;
                }
                else if (val != v)
                {
                    val = null;
                    break;
                }
            }

            SetIsChecked(val, false, true);
        }
    }
}
