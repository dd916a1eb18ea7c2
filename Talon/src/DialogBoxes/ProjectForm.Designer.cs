namespace Talon.DialogBoxes {
    partial class ProjectForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.accordionControlRecentProjects = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.accordionControlTopGroup = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.panelLeft = new DevExpress.XtraEditors.PanelControl();
            this.panelTop = new DevExpress.XtraEditors.PanelControl();
            this.labelTitle = new DevExpress.XtraEditors.LabelControl();
            this.panelControlProjectInfoAndButtons = new DevExpress.XtraEditors.PanelControl();
            this.panelControlMain = new DevExpress.XtraEditors.PanelControl();
            this.labelControlGetStarted = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonCreateProject = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonOpenProject = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.accordionControlRecentProjects)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelLeft)).BeginInit();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectInfoAndButtons)).BeginInit();
            this.panelControlProjectInfoAndButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlMain)).BeginInit();
            this.panelControlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // accordionControlRecentProjects
            // 
            this.accordionControlRecentProjects.Appearance.Group.Hovered.FontSizeDelta = -1;
            this.accordionControlRecentProjects.Appearance.Group.Hovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlRecentProjects.Appearance.Group.Hovered.Options.UseFont = true;
            this.accordionControlRecentProjects.Appearance.Group.Normal.FontSizeDelta = -1;
            this.accordionControlRecentProjects.Appearance.Group.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlRecentProjects.Appearance.Group.Normal.Options.UseFont = true;
            this.accordionControlRecentProjects.Appearance.Group.Pressed.FontSizeDelta = -1;
            this.accordionControlRecentProjects.Appearance.Group.Pressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlRecentProjects.Appearance.Group.Pressed.Options.UseFont = true;
            this.accordionControlRecentProjects.Appearance.Item.Hovered.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.accordionControlRecentProjects.Appearance.Item.Hovered.FontSizeDelta = 1;
            this.accordionControlRecentProjects.Appearance.Item.Hovered.Options.UseBackColor = true;
            this.accordionControlRecentProjects.Appearance.Item.Hovered.Options.UseFont = true;
            this.accordionControlRecentProjects.Appearance.Item.Normal.FontSizeDelta = 1;
            this.accordionControlRecentProjects.Appearance.Item.Normal.Options.UseFont = true;
            this.accordionControlRecentProjects.Appearance.Item.Pressed.FontSizeDelta = 1;
            this.accordionControlRecentProjects.Appearance.Item.Pressed.Options.UseFont = true;
            this.accordionControlRecentProjects.ChildLevelIndent = -5;
            this.accordionControlRecentProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.accordionControlRecentProjects.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlTopGroup});
            this.accordionControlRecentProjects.Location = new System.Drawing.Point(2, 2);
            this.accordionControlRecentProjects.Name = "accordionControlRecentProjects";
            this.accordionControlRecentProjects.ShowGroupExpandButtons = false;
            this.accordionControlRecentProjects.Size = new System.Drawing.Size(283, 328);
            this.accordionControlRecentProjects.TabIndex = 2;
            this.accordionControlRecentProjects.Text = "Recent projects";
            this.accordionControlRecentProjects.ElementClick += new DevExpress.XtraBars.Navigation.ElementClickEventHandler(this.AccordionControlRecentProjects_ElementClick);
            // 
            // accordionControlTopGroup
            // 
            this.accordionControlTopGroup.Appearance.Hovered.FontSizeDelta = 2;
            this.accordionControlTopGroup.Appearance.Hovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlTopGroup.Appearance.Hovered.Options.UseFont = true;
            this.accordionControlTopGroup.Appearance.Normal.FontSizeDelta = 2;
            this.accordionControlTopGroup.Appearance.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlTopGroup.Appearance.Normal.Options.UseFont = true;
            this.accordionControlTopGroup.Appearance.Pressed.FontSizeDelta = 2;
            this.accordionControlTopGroup.Appearance.Pressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.accordionControlTopGroup.Appearance.Pressed.Options.UseFont = true;
            this.accordionControlTopGroup.Expanded = true;
            this.accordionControlTopGroup.Name = "accordionControlTopGroup";
            this.accordionControlTopGroup.Text = "Recent projects";
            this.accordionControlTopGroup.Click += new System.EventHandler(this.AccordionControlTopGroup_Click);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.accordionControlRecentProjects);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(2, 2);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(287, 332);
            this.panelLeft.TabIndex = 3;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.labelTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(724, 50);
            this.panelTop.TabIndex = 3;
            // 
            // labelTitle
            // 
            this.labelTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 16F);
            this.labelTitle.Appearance.Options.UseFont = true;
            this.labelTitle.Location = new System.Drawing.Point(12, 12);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(113, 25);
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "New project";
            // 
            // panelControlProjectInfoAndButtons
            // 
            this.panelControlProjectInfoAndButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlProjectInfoAndButtons.Controls.Add(this.panelControlMain);
            this.panelControlProjectInfoAndButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlProjectInfoAndButtons.Location = new System.Drawing.Point(0, 50);
            this.panelControlProjectInfoAndButtons.Name = "panelControlProjectInfoAndButtons";
            this.panelControlProjectInfoAndButtons.Size = new System.Drawing.Size(724, 336);
            this.panelControlProjectInfoAndButtons.TabIndex = 14;
            // 
            // panelControlMain
            // 
            this.panelControlMain.Controls.Add(this.labelControlGetStarted);
            this.panelControlMain.Controls.Add(this.simpleButtonCreateProject);
            this.panelControlMain.Controls.Add(this.simpleButtonOpenProject);
            this.panelControlMain.Controls.Add(this.panelLeft);
            this.panelControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlMain.Location = new System.Drawing.Point(0, 0);
            this.panelControlMain.Name = "panelControlMain";
            this.panelControlMain.Size = new System.Drawing.Size(724, 336);
            this.panelControlMain.TabIndex = 13;
            // 
            // labelControlGetStarted
            // 
            this.labelControlGetStarted.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlGetStarted.Appearance.Options.UseFont = true;
            this.labelControlGetStarted.AppearanceHovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlGetStarted.AppearanceHovered.Options.UseFont = true;
            this.labelControlGetStarted.AppearancePressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlGetStarted.AppearancePressed.Options.UseFont = true;
            this.labelControlGetStarted.Location = new System.Drawing.Point(386, 33);
            this.labelControlGetStarted.Name = "labelControlGetStarted";
            this.labelControlGetStarted.Size = new System.Drawing.Size(66, 13);
            this.labelControlGetStarted.TabIndex = 9;
            this.labelControlGetStarted.Text = "Get Started";
            // 
            // simpleButtonCreateProject
            // 
            this.simpleButtonCreateProject.ImageOptions.Image = global::Talon.Properties.Resources.new_32x32;
            this.simpleButtonCreateProject.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonCreateProject.Location = new System.Drawing.Point(381, 118);
            this.simpleButtonCreateProject.Name = "simpleButtonCreateProject";
            this.simpleButtonCreateProject.Size = new System.Drawing.Size(249, 61);
            this.simpleButtonCreateProject.TabIndex = 8;
            this.simpleButtonCreateProject.Text = "Create project";
            this.simpleButtonCreateProject.Click += new System.EventHandler(this.SimpleButtonCreateProject_Click);
            // 
            // simpleButtonOpenProject
            // 
            this.simpleButtonOpenProject.ImageOptions.Image = global::Talon.Properties.Resources.open2_32x32;
            this.simpleButtonOpenProject.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonOpenProject.Location = new System.Drawing.Point(381, 51);
            this.simpleButtonOpenProject.Name = "simpleButtonOpenProject";
            this.simpleButtonOpenProject.Size = new System.Drawing.Size(249, 61);
            this.simpleButtonOpenProject.TabIndex = 8;
            this.simpleButtonOpenProject.Text = "Open project";
            this.simpleButtonOpenProject.Click += new System.EventHandler(this.SimpleButtonOpenProject_Click);
            // 
            // ProjectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 386);
            this.Controls.Add(this.panelControlProjectInfoAndButtons);
            this.Controls.Add(this.panelTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProjectForm";
            this.Text = "Project";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProjectForm_FormClosing);
            this.Load += new System.EventHandler(this.ProjectForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.accordionControlRecentProjects)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelLeft)).EndInit();
            this.panelLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectInfoAndButtons)).EndInit();
            this.panelControlProjectInfoAndButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlMain)).EndInit();
            this.panelControlMain.ResumeLayout(false);
            this.panelControlMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraBars.Navigation.AccordionControl accordionControlRecentProjects;
        private DevExpress.XtraEditors.PanelControl panelLeft;
        private DevExpress.XtraEditors.PanelControl panelTop;
        private DevExpress.XtraEditors.LabelControl labelTitle;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlTopGroup;
        private DevExpress.XtraEditors.PanelControl panelControlProjectInfoAndButtons;
        private DevExpress.XtraEditors.PanelControl panelControlMain;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOpenProject;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCreateProject;
        private DevExpress.XtraEditors.LabelControl labelControlGetStarted;
    }
}
