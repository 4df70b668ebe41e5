/*
 * Tracks a daily count of up to 6 tasks and a running monthly total, kept in a binary file
 * resolved against the current directory. The constructor loads that file, falling back to empty
 * data on any failure, and then fills the controls from the data. The "+" button and each task
 * checkbox both call ResetOnNewDay before counting, then refresh the controls and rewrite the
 * whole file. LoadData and SaveData share one field order, which must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TaskTrackerWidget
{
    [Serializable]
    public class TaskData
    {
        public int DailyTasksCompleted { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public int MonthlyTasksCompleted { get; set; }
        public Dictionary<string, int> TaskProgress { get; set; }

        public TaskData()
        {
            // Always creates the dictionary, so loaders can add keys without a null check.
            TaskProgress = new Dictionary<string, int>();
        }
    }

    public partial class MainWindow : Window
    {
        /// <summary>
        /// The marker is written first and checked first; a file beginning with any other string is
        /// treated as unreadable and replaced by empty data.
        /// </summary>
        private const string DataFileMarker = "TaskTrackerData1";

        /// <summary>
        /// Set by LoadData before UpdateUI runs; every handler reads it, so it is never null after
        /// construction.
        /// </summary>
        public TaskData taskData;

        public MainWindow()
        {
            InitializeComponent();
            // Must come before UpdateUI, which reads taskData.
            LoadData();
            UpdateUI();
            // Set the initial position to top right of the screen
            this.Left = 2180;
            this.Top = 10; // Small margin from the top
        }

        private void LoadData()
        {
            try
            {
                // FileMode.Open throws when the file is missing; the catch below turns that, a
                // wrong marker or a truncated file into a fresh empty TaskData.
                using (FileStream fs = new FileStream("task_data.bin", FileMode.Open))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    if (reader.ReadString() != DataFileMarker)
                    {
                        throw new InvalidDataException();
                    }

                    // Filled as a local and assigned only at the end, so a read that fails partway
                    // never leaves taskData half loaded.
                    TaskData data = new TaskData();
                    data.DailyTasksCompleted = reader.ReadInt32();
                    // FromBinary reverses the ToBinary call in SaveData, keeping the DateTime
                    // kind.
                    data.LastUpdateDate = DateTime.FromBinary(reader.ReadInt64());
                    data.MonthlyTasksCompleted = reader.ReadInt32();

                    // Each of the count entries is a length-prefixed string key and an Int32
                    // value; a repeated key keeps the last value.
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        data.TaskProgress[key] = reader.ReadInt32();
                    }

                    taskData = data;
                }
            }
            catch (Exception)
            {
                // A fresh TaskData has LastUpdateDate at DateTime.MinValue, so the first counted
                // task triggers the reset in ResetOnNewDay.
                taskData = new TaskData();
            }
        }

        private void SaveData()
        {
            // FileMode.Create truncates or creates the file, so each save rewrites everything;
            // failures here are not caught.
            using (FileStream fs = new FileStream("task_data.bin", FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                // Written in exactly the order LoadData reads.
                writer.Write(DataFileMarker);
                writer.Write(taskData.DailyTasksCompleted);
                writer.Write(taskData.LastUpdateDate.ToBinary());
                writer.Write(taskData.MonthlyTasksCompleted);
                writer.Write(taskData.TaskProgress.Count);
                foreach (KeyValuePair<string, int> entry in taskData.TaskProgress)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value);
                }
            }
        }

        private void UpdateUI()
        {
            // The 6 matches the daily cap checked in both click handlers.
            DailyTasksTextBlock.Text = $"{taskData.DailyTasksCompleted} / 6";
            DailyProgressBar.Value = taskData.DailyTasksCompleted;

            // A box is checked only when its key holds 1; after ResetOnNewDay clears the
            // dictionary, all six show unchecked.
            Task1CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task1") && taskData.TaskProgress["Task1"] == 1;
            Task2CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task2") && taskData.TaskProgress["Task2"] == 1;
            Task3CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task3") && taskData.TaskProgress["Task3"] == 1;
            Task4CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task4") && taskData.TaskProgress["Task4"] == 1;
            Task5CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task5") && taskData.TaskProgress["Task5"] == 1;
            Task6CheckBox.IsChecked = taskData.TaskProgress.ContainsKey("Task6") && taskData.TaskProgress["Task6"] == 1;

            MonthlyProgressTextBlock.Text = $"Progress for the Month: {taskData.MonthlyTasksCompleted} / 180";
            MonthlyProgressBar.Value = taskData.MonthlyTasksCompleted;
        }

        // The first task counted on a new calendar day resets the daily count and clears the boxes;
        // the monthly total keeps growing until a new month starts.
        private void ResetOnNewDay()
        {
            DateTime today = DateTime.Now.Date;
            // LastUpdateDate is always stored as a bare date, so a second call on the same day
            // changes nothing.
            if (taskData.LastUpdateDate != today)
            {
                // Comparing year as well as month means the same month a year later still resets
                // the total.
                if (taskData.LastUpdateDate.Year != today.Year || taskData.LastUpdateDate.Month != today.Month)
                {
                    taskData.MonthlyTasksCompleted = 0;
                }
                taskData.DailyTasksCompleted = 0;
                taskData.LastUpdateDate = today;
                taskData.TaskProgress.Clear();
            }
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            ResetOnNewDay();

            // At 5 the count rises to 6; at 6 only the message is shown and nothing is saved.
            if (taskData.DailyTasksCompleted < 6)
            {
                taskData.DailyTasksCompleted++;
                taskData.MonthlyTasksCompleted++;
                UpdateUI();
                SaveData();
            }
            else
            {
                MessageBox.Show("You have reached the daily task limit.");
            }
        }

        private void TaskCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox != null && checkBox.Name.Length >= 5)
            {
                // Reads the fifth character of the name, so "Task3CheckBox" gives 3 and the key
                // "Task3"; only one digit is read.
                if (int.TryParse(checkBox.Name.Substring(4, 1), out int taskNumber))
                {
                    string taskKey = $"Task{taskNumber}";

                    // A key already present means the task was counted today, so checking it again
                    // adds nothing.
                    if (!taskData.TaskProgress.ContainsKey(taskKey))
                    {
                        // The same new-day and new-month reset as the "+" button; it sits behind the
                        // key check so the boxes that the start's UpdateUI checks don't trigger it.
                        ResetOnNewDay();

                        // The same daily cap of 6 as the "+" button; a box over the cap is unchecked.
                        if (taskData.DailyTasksCompleted < 6)
                        {
                            taskData.TaskProgress[taskKey] = 1;
                            taskData.DailyTasksCompleted++;
                            taskData.MonthlyTasksCompleted++;
                            UpdateUI();
                            SaveData();
                        }
                        else
                        {
                            // No key is stored for this task, so the box is cleared to match the
                            // data.
                            checkBox.IsChecked = false;
                            MessageBox.Show("You have reached the daily task limit.");
                        }
                    }
                }
            }
        }

        // Handle window dragging
        private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this MouseLeftButtonDown handler ensures.
            this.DragMove(); // Allows the user to drag the window
        }

        // Handle close button click
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); // Closes the window
        }

        // Handle minimize button click
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized; // Minimizes the window
        }
    }
}
