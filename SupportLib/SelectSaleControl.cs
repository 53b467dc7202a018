/*
 * A DevExpress user control that lists SaleHardwareAccessibility items and hands the chosen one to
 * the AccessibilitySelected callback. The list box is bound once to the internal list. The
 * Accessibilities setter refills that same list and refreshes it. Picking a row updates
 * SelectedAccessibility, and the Select button or a SelectLicenceComplete command from
 * InstallerService passes it on. The Install button or a SelectLicenceAutomaticaly command selects
 * the lowest-Cost row. The handler attached to InstallerService.OnCommand in the constructor is
 * detached in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib.Services;

namespace SupportLib
{
    /// <summary>
    /// Общий элемент выбора ассессора-покупателя
    /// </summary>
    public class SelectSaleControl : XtraUserControl
    {
        #region Переменные и ссылки
        /// <summary>
        /// Объекты для выбора
        /// </summary>
        private readonly List<SaleHardwareAccessibility> accessibilities;

        /// <summary>
        /// Ассессоры
        /// </summary>
        public List<SaleHardwareAccessibility> Accessibilities
        {
            get { return accessibilities; }
            set
            {
                // A null assignment is ignored and the current items stay.
                if (value == null)
                    return;
                // The list is changed in place because this exact instance is the list box
                // DataSource; List<T> raises no change notifications, so UpdateList refreshes the
                // view.
                accessibilities.Clear();
                accessibilities.AddRange(value);
                UpdateList();
            }
        }

        /// <summary>
        /// Вызывается при выборе ассессора
        /// </summary>
        public Action<SaleHardwareAccessibility> AccessibilitySelected { get; set; }

        /// <summary>
        /// Выбранный ассессор
        /// </summary>
        public SaleHardwareAccessibility SelectedAccessibility { get; private set; }
        #endregion

        #region Компоненты UI
        private IContainer components;
        private ListBoxControl listBox;
        private TableLayoutPanel tableLayoutPanel1;
        private SimpleButton btnInstall;
        private SimpleButton btnSelect;
        #endregion

        #region Инициализация
        /// <summary>
        /// Конструктор
        /// </summary>
        public SelectSaleControl()
        {
            // The list must exist before it is bound below, and InitializeComponent must run first
            // so listBox exists.
            accessibilities = new List<SaleHardwareAccessibility>();
            InitializeComponent();
            listBox.DataSource = accessibilities;
            listBox.SelectedValueChanged += listBox_SelectedValueChanged;
            // This is a static event, so the service holds a reference to the control until
            // Dispose removes the handler.
            InstallerService.OnCommand += InstallerServiceOnOnCommand;
        }

        /// <summary>
        /// Обработчик команд от клиента
        /// </summary>
        /// <param name="sender">отправитель (нет)</param>
        /// <param name="e">данные</param>
        private void InstallerServiceOnOnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.SelectLicenceAutomaticaly)
            {
                //Автоматический выбор ключа ассессора
                try
                {
                    // Invoke runs SelectLicence on the control's UI thread; failures, such as a
                    // control without a handle, are logged and not rethrown.
                    Invoke(new MethodInvoker(SelectLicence));
                }
                catch (Exception ex)
                {
                    Logger.WriteE(String.Format("SelectLicence error {0}", ex));
                }
            }

            //Сообщили об окончании установки
            if (e.Command != InstallerServiceCommand.SelectLicenceComplete)
                return;
            try
            {
                // Acts like a Select click with null arguments, so the callback gets the current
                // SelectedAccessibility, which may still be null.
                Invoke(new MethodInvoker(() => btnSelect_Click(null, null)));
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("Ypload events@end install error {0}", ex));
            }
        }

        /// <summary>
        /// Обработчик выбора акка ассессора
        /// </summary>
        /// <param name="sender">отправитель (нет)</param>
        /// <param name="e">данные</param>
        private void listBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection leaves SelectedAccessibility and the button state unchanged.
            if (listBox.SelectedItem == null)
                return;
            SelectedAccessibility = (SaleHardwareAccessibility)listBox.SelectedItem;
            // Reaching this line means an item is selected, so the button is enabled.
            btnSelect.Enabled = listBox.SelectedItem != null;
        }
        #endregion

        /// <summary>
        /// Обновить список объектов
        /// </summary>
        public void UpdateList()
        {
            //Обновляем список
            listBox.Refresh();
            //Разрешаем выбор
            btnSelect.Enabled = listBox.SelectedItem != null;
        }

        /// <summary>
        /// Обработчик автоматического выбора ключа ассессора
        /// </summary>
        private void SelectLicence()
        {
            //Если список пуст - выходим
            if (accessibilities.Count == 0)
            {
                // With no items, nothing is selected.
                return;
            }
            //Сортируем по стоимости по возрастанию
            List<SaleHardwareAccessibility> sortedBySaleAccessibilities = new List<SaleHardwareAccessibility>(accessibilities);
            // A copy is sorted so the bound list keeps its order; with costs 30, 10, 20 the row
            // costing 10 is selected, and setting SelectedItem raises SelectedValueChanged.
            // List.Sort is unstable, so among equal costs any one may win.
            sortedBySaleAccessibilities.Sort((SaleHardwareAccessibility x, SaleHardwareAccessibility y) => x.Cost - y.Cost);
            //Выбираем
            listBox.SelectedItem = sortedBySaleAccessibilities[0];
        }

        /// <summary>
        /// The message is shown even when the list was empty and nothing got selected.
        /// </summary>
        private void btnInstall_Click(object sender, EventArgs e)
        {
            //Пробуем выбрать
            SelectLicence();
            //Уведомляем
            XtraMessageBox.Show(@"Ключ этого клиента уже выбран. Пожалуйста, заполните необходимые лицензионные и личные данные в течение 5ти минут.", MainSupportControl.ControlName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Without a subscriber the click does nothing.
            if (AccessibilitySelected != null)
                AccessibilitySelected(SelectedAccessibility);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detached whatever the value of disposing, so the static event stops referencing this
            // control.
            InstallerService.OnCommand -= InstallerServiceOnOnCommand;
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// A three-row table: Install button in a 35-pixel top row, list filling the middle, Select
        /// button in a 35-pixel bottom row anchored right.
        /// </summary>
        private void InitializeComponent()
        {
            listBox = new ListBoxControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            btnInstall = new SimpleButton();
            btnSelect = new SimpleButton();
            ((ISupportInitialize)listBox).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            base.SuspendLayout();
            // 
            // listBox
            // 
            listBox.Dock = DockStyle.Fill;
            listBox.Location = new Point(3, 38);
            listBox.Name = "listBox";
            listBox.Size = new Size(477, 178);
            listBox.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Controls.Add(listBox, 0, 1);
            tableLayoutPanel1.Controls.Add(btnInstall, 0, 0);
            tableLayoutPanel1.Controls.Add(btnSelect, 0, 2);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 35f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 35f));
            tableLayoutPanel1.Size = new Size(483, 254);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // btnInstall
            // 
            btnInstall.Location = new Point(0, 5);
            btnInstall.Margin = new Padding(0, 5, 0, 0);
            btnInstall.Name = "btnInstall";
            btnInstall.Size = new Size(161, 23);
            btnInstall.TabIndex = 2;
            btnInstall.Text = @"Установить и выбрать";
            btnInstall.Click += new EventHandler(btnInstall_Click);
            // 
            // btnSelect
            // 
            btnSelect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSelect.Location = new Point(408, 224);
            btnSelect.Margin = new Padding(0, 5, 0, 0);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new Size(75, 23);
            btnSelect.TabIndex = 3;
            btnSelect.Text = @"Выбрать";
            btnSelect.Click += new EventHandler(btnSelect_Click);
            // 
            // UserControl1
            // 
            Appearance.BackColor = System.Drawing.Color.White;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            LookAndFeel.Style = LookAndFeelStyle.Flat;
            LookAndFeel.UseDefaultLookAndFeel = false;
            Controls.Add(tableLayoutPanel1);
            Name = "UserControl1";
            Size = new Size(483, 254);
            ((ISupportInitialize)listBox).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
        #endregion
    }
}
