using System;
using System.Windows;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The result of a lift's last checking call.
    /// </summary>
    public enum CheckingCallResult
    {
        Safe,
        Unsafe,
        Caution,
        aborted,
        notChecked
    }

    /// <summary>
    /// A lift as the views show it: the LIFT row with its selection, connection and plan position.
    /// </summary>
    public class Lift : EntityRow, IHierarchicalItem
    {
        private bool _isSelected;
        private bool _isConnected;
        private HwSetupData _hwSetupData;

        public Lift(LIFT entity) : base(entity)
        {
        }

        public new LIFT Entity { get { return (LIFT)base.Entity; } }
        public string Name { get { return Entity.name; } }
        public string Path { get { return Name; } }

        public int PlanPosX
        {
            get { return Entity.plan_pos_x; }
            set { Entity.plan_pos_x = value; }
        }

        public int PlanPosY
        {
            get { return Entity.plan_pos_y; }
            set { Entity.plan_pos_y = value; }
        }

        public LiftTelNum TelNum { get { return new LiftTelNum { TelNum = Entity.tel_num?.tel_num, LiftTelNumEntity = Entity.tel_num }; } }

        /// <summary>
        /// Not checked until the lift's number has had a checking call; then aborted unless its
        /// last result is 0.
        /// </summary>
        public CheckingCallResult IsCheckingCallOk
        {
            get
            {
                var telNum = Entity.tel_num;
                if (telNum == null || telNum.last_checking_call == new DateTime(1970, 1, 1).ToLocalTime())
                    return CheckingCallResult.notChecked;
                return telNum.last_checking_call_result == 0 ? CheckingCallResult.Safe : CheckingCallResult.aborted;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// The server holds a CONNECTION to the lift, while the surveillance follows them.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; OnPropertyChanged("IsConnected"); }
        }

        public HwSetupData HwSetupData { get { return _hwSetupData ?? (_hwSetupData = new HwSetupData()); } }
    }

    /// <summary>
    /// The lift's telephone number (CLIP) and its LIFT_TEL_NUM row, null when it has none.
    /// </summary>
    public class LiftTelNum
    {
        public string TelNum { get; set; }
        public LIFT_TEL_NUM LiftTelNumEntity { get; set; }
    }

    /// <summary>
    /// What the views keep of the lift's device: the size its scheme was drawn at.
    /// </summary>
    public class HwSetupData
    {
        public Size SizeVisual { get; set; }
    }
}
