using Telerik.WinControls.UI;

namespace PomocneExcel
{
  partial class MapowanieKolumn
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      Telerik.WinControls.UI.GridViewTextBoxColumn columnSource = new Telerik.WinControls.UI.GridViewTextBoxColumn();
      this.radGridViewKolumny = new Telerik.WinControls.UI.RadGridView();
      ((System.ComponentModel.ISupportInitialize)(this.radGridViewKolumny)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radGridViewKolumny.MasterTemplate)).BeginInit();
      this.SuspendLayout();
      // 
      // radGridViewKolumny
      // 
      this.radGridViewKolumny.BackColor = System.Drawing.SystemColors.Control;
      this.radGridViewKolumny.Cursor = System.Windows.Forms.Cursors.Default;
      this.radGridViewKolumny.Dock = System.Windows.Forms.DockStyle.Fill;
      this.radGridViewKolumny.Font = new System.Drawing.Font("Segoe UI", 8.25F);
      this.radGridViewKolumny.ForeColor = System.Drawing.SystemColors.ControlText;
      this.radGridViewKolumny.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.radGridViewKolumny.Location = new System.Drawing.Point(0, 0);
      // 
      // 
      // 
      this.radGridViewKolumny.MasterTemplate.AllowAddNewRow = false;
      this.radGridViewKolumny.MasterTemplate.AllowColumnChooser = false;
      this.radGridViewKolumny.MasterTemplate.AllowColumnReorder = false;
      this.radGridViewKolumny.MasterTemplate.AllowDragToGroup = false;
      this.radGridViewKolumny.MasterTemplate.AutoGenerateColumns = false;
      this.radGridViewKolumny.MasterTemplate.AutoSizeColumnsMode = Telerik.WinControls.UI.GridViewAutoSizeColumnsMode.Fill;
      columnSource.EnableExpressionEditor = false;
      columnSource.FieldName = "Source";
      columnSource.HeaderText = "Żrodłowa";
      columnSource.Name = "Source";
      columnSource.ReadOnly = true;
      columnSource.Width = 319;

      this.radGridViewKolumny.MasterTemplate.Columns.AddRange(new Telerik.WinControls.UI.GridViewDataColumn[] { columnSource });

      this.radGridViewKolumny.MasterTemplate.EnableGrouping = false;
      this.radGridViewKolumny.MasterTemplate.ShowRowHeaderColumn = false;
      this.radGridViewKolumny.Name = "radGridViewKolumny";
      this.radGridViewKolumny.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.radGridViewKolumny.ShowGroupPanel = false;
      this.radGridViewKolumny.Size = new System.Drawing.Size(320, 305);
      this.radGridViewKolumny.TabIndex = 2;
      this.radGridViewKolumny.CellBeginEdit += new Telerik.WinControls.UI.GridViewCellCancelEventHandler(this.radGridViewKolumny_CellBeginEdit);
      this.radGridViewKolumny.CellEndEdit += new Telerik.WinControls.UI.GridViewCellEventHandler(this.radGridViewKolumny_CellEndEdit);


      // 
      // MapowanieKolumn
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;


      this.Controls.Add(this.radGridViewKolumny);

      this.Name = "MapowanieKolumn";
      this.Size = new System.Drawing.Size(320, 305);
      ((System.ComponentModel.ISupportInitialize)(this.radGridViewKolumny.MasterTemplate)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radGridViewKolumny)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private RadGridView radGridViewKolumny;

  }
}
