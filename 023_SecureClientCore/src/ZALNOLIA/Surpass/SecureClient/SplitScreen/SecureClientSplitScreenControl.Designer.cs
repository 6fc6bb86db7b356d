using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    public partial class SecureClientSplitScreenControl
    {
        private IContainer components;
        private NonFlickerSplitContainer OuterSplitContainer;
        private NonFlickerSplitContainer InnerSplitContainer;
        private Button LeftCollapseButton;
        private Button LeftFlipButton;
        private Button RightCollapseButton;
        private Button RightFlipButton;
        private GroupBox DebugControlsBoxLeft;
        private ContextMenuStrip DebugControlsContextMenu;
        private ToolStripMenuItem HideMenuItem;
        private GroupBox DebugControlsBoxRight;

        private void InitializeComponent()
        {
            components = new Container();
            OuterSplitContainer = new NonFlickerSplitContainer();
            DebugControlsBoxLeft = new GroupBox();
            DebugControlsContextMenu = new ContextMenuStrip(components);
            HideMenuItem = new ToolStripMenuItem();
            LeftFlipButton = new Button();
            LeftCollapseButton = new Button();
            InnerSplitContainer = new NonFlickerSplitContainer();
            DebugControlsBoxRight = new GroupBox();
            RightFlipButton = new Button();
            RightCollapseButton = new Button();
            ((ISupportInitialize)OuterSplitContainer).BeginInit();
            OuterSplitContainer.Panel1.SuspendLayout();
            OuterSplitContainer.Panel2.SuspendLayout();
            OuterSplitContainer.SuspendLayout();
            DebugControlsBoxLeft.SuspendLayout();
            DebugControlsContextMenu.SuspendLayout();
            ((ISupportInitialize)InnerSplitContainer).BeginInit();
            InnerSplitContainer.Panel2.SuspendLayout();
            InnerSplitContainer.SuspendLayout();
            DebugControlsBoxRight.SuspendLayout();
            SuspendLayout();
            // 
            // OuterSplitContainer
            // 
            OuterSplitContainer.Dock = DockStyle.Fill;
            OuterSplitContainer.IsSplitterFixed = true;
            OuterSplitContainer.Location = new Point(0, 0);
            OuterSplitContainer.Name = "OuterSplitContainer";
            OuterSplitContainer.Panel1.Controls.Add(DebugControlsBoxLeft);
            OuterSplitContainer.Panel1Collapsed = true;
            OuterSplitContainer.Panel2.Controls.Add(InnerSplitContainer);
            OuterSplitContainer.Panel2MinSize = 400;
            OuterSplitContainer.Size = new Size(800, 600);
            OuterSplitContainer.SplitterDistance = 107;
            OuterSplitContainer.SplitterWidth = 1;
            OuterSplitContainer.TabIndex = 0;
            // 
            // DebugControlsBoxLeft
            // 
            DebugControlsBoxLeft.BackColor = SystemColors.GradientInactiveCaption;
            DebugControlsBoxLeft.ContextMenuStrip = DebugControlsContextMenu;
            DebugControlsBoxLeft.Controls.Add(LeftFlipButton);
            DebugControlsBoxLeft.Controls.Add(LeftCollapseButton);
            DebugControlsBoxLeft.Location = new Point(3, 3);
            DebugControlsBoxLeft.Name = "DebugControlsBoxLeft";
            DebugControlsBoxLeft.Size = new Size(101, 80);
            DebugControlsBoxLeft.TabIndex = 0;
            DebugControlsBoxLeft.TabStop = false;
            DebugControlsBoxLeft.Text = "Debug";
            // 
            // DebugControlsContextMenu
            // 
            DebugControlsContextMenu.Items.AddRange(new ToolStripItem[] {HideMenuItem});
            DebugControlsContextMenu.Name = "DebugControlsContextMenu";
            DebugControlsContextMenu.Size = new Size(104, 26);
            // 
            // HideMenuItem
            // 
            HideMenuItem.Name = "HideMenuItem";
            HideMenuItem.Size = new Size(103, 22);
            HideMenuItem.Text = "Hide";
            HideMenuItem.Click += OnHideMenuItemClick;
            // 
            // LeftFlipButton
            // 
            LeftFlipButton.Location = new Point(6, 19);
            LeftFlipButton.Name = "LeftFlipButton";
            LeftFlipButton.Size = new Size(75, 23);
            LeftFlipButton.TabIndex = 0;
            LeftFlipButton.Text = "Flip";
            LeftFlipButton.UseVisualStyleBackColor = true;
            // 
            // LeftCollapseButton
            // 
            LeftCollapseButton.Location = new Point(6, 48);
            LeftCollapseButton.Name = "LeftCollapseButton";
            LeftCollapseButton.Size = new Size(75, 23);
            LeftCollapseButton.TabIndex = 1;
            LeftCollapseButton.Text = "Collapse";
            LeftCollapseButton.UseVisualStyleBackColor = true;
            // 
            // InnerSplitContainer
            // 
            InnerSplitContainer.Dock = DockStyle.Fill;
            InnerSplitContainer.FixedPanel = FixedPanel.Panel1;
            InnerSplitContainer.IsSplitterFixed = true;
            InnerSplitContainer.Location = new Point(0, 0);
            InnerSplitContainer.Name = "InnerSplitContainer";
            InnerSplitContainer.Panel1MinSize = 400;
            InnerSplitContainer.Panel2.Controls.Add(DebugControlsBoxRight);
            InnerSplitContainer.Panel2Collapsed = true;
            InnerSplitContainer.Size = new Size(800, 600);
            InnerSplitContainer.SplitterDistance = 400;
            InnerSplitContainer.SplitterWidth = 1;
            InnerSplitContainer.TabIndex = 0;
            // 
            // DebugControlsBoxRight
            // 
            DebugControlsBoxRight.BackColor = SystemColors.GradientInactiveCaption;
            DebugControlsBoxRight.ContextMenuStrip = DebugControlsContextMenu;
            DebugControlsBoxRight.Controls.Add(RightFlipButton);
            DebugControlsBoxRight.Controls.Add(RightCollapseButton);
            DebugControlsBoxRight.Location = new Point(3, 3);
            DebugControlsBoxRight.Name = "DebugControlsBoxRight";
            DebugControlsBoxRight.Size = new Size(101, 80);
            DebugControlsBoxRight.TabIndex = 1;
            DebugControlsBoxRight.TabStop = false;
            DebugControlsBoxRight.Text = "Debug";
            // 
            // RightFlipButton
            // 
            RightFlipButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            RightFlipButton.Location = new Point(20, 20);
            RightFlipButton.Margin = new Padding(0);
            RightFlipButton.Name = "RightFlipButton";
            RightFlipButton.Size = new Size(75, 23);
            RightFlipButton.TabIndex = 2;
            RightFlipButton.Text = "Flip";
            RightFlipButton.UseVisualStyleBackColor = true;
            // 
            // RightCollapseButton
            // 
            RightCollapseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            RightCollapseButton.Location = new Point(20, 49);
            RightCollapseButton.Margin = new Padding(0);
            RightCollapseButton.Name = "RightCollapseButton";
            RightCollapseButton.Size = new Size(75, 23);
            RightCollapseButton.TabIndex = 3;
            RightCollapseButton.Text = "Collapse";
            RightCollapseButton.UseVisualStyleBackColor = true;
            // 
            // SecureClientSplitScreenControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(OuterSplitContainer);
            Name = "SecureClientSplitScreenControl";
            Size = new Size(800, 600);
            OuterSplitContainer.Panel1.ResumeLayout(false);
            OuterSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)OuterSplitContainer).EndInit();
            OuterSplitContainer.ResumeLayout(false);
            DebugControlsBoxLeft.ResumeLayout(false);
            DebugControlsContextMenu.ResumeLayout(false);
            InnerSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)InnerSplitContainer).EndInit();
            InnerSplitContainer.ResumeLayout(false);
            DebugControlsBoxRight.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
