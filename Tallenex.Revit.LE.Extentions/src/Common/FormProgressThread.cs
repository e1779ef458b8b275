/*
 * Shows a FormProgress window on its own thread, where ShowDialog runs its message loop, while the
 * calling thread keeps working and drives the window through static methods. Each update marshals
 * onto the window's thread by Invoke, using a delegate field held by the form, and does nothing
 * when no window exists or its handle is not created yet. The static state is shared: one window
 * at a time, its title, and whether progress is a marquee or has a maximum. Start must come before
 * any updates, and Finish closes the window. A mode set by ProgressInit or ProgressMargue is
 * remembered and reapplied by the next Start.
 */
using System;
using System.Threading;

namespace Tallenex.Revit.LE.Extentions.Common
{
    internal class FormProgressThread
    {

        /// <summary>
        /// ImporterEventStarted sets this to true, and Start and Finish clear it.
        /// </summary>
        public static bool TerminatedByUser = false;

        static FormProgress m_instance;
        /// <summary>
        /// Start replaces the title only when given a non-null one, so otherwise the earlier title
        /// is reused.
        /// </summary>
        static string m_Title = "...";

        /// <summary>
        /// Progress starts as a marquee. ProgressInit switches to a fixed maximum, which Start
        /// reapplies to later windows.
        /// </summary>
        static bool m_ProgressMargue = true;
        static int m_ProgressMaximum = 0;

        static void ImporterEventStarted()
        {
            TerminatedByUser = true;
        }

        static void MyThreadFunc()
        {
            m_instance = new FormProgress(m_Title);
            // Reading Handle creates the window handle on this thread before ShowDialog, which
            // then blocks here until the form closes.
            IntPtr dummy = m_instance.Handle;
            m_instance.ShowDialog();
        }

        /// <summary>
        /// Запускает в отдельном потоке окно
        /// </summary>
        /// <param name="Title">Текст, заголовка</param>
        public static void Start(string Title = null)
        {
            if (Title != null)
            {
                m_Title = Title;
            }

            Thread myThread = new Thread(MyThreadFunc);
            myThread.Start();

            // This polls every 100 ms until the other thread has built the form and its handle
            // exists. Without the second wait, updates made right after Start would find no handle
            // and be skipped.
            while ((m_instance == null))
            {
                Thread.Sleep(100);
            }

            while ((!m_instance.IsHandleCreated))
            {
                Thread.Sleep(100);
            }

            TerminatedByUser = false;
            if (m_ProgressMargue)
            {
                ProgressMargue();
            }
            else
            {
                ProgressInit(m_ProgressMaximum);
            }

        }

        /// <summary>
        /// Закрыть окно
        /// </summary>
        public static void Finish()
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    try
                    {
                        // Invoke runs the close delegate synchronously on the window's thread, and
                        // any exception is ignored.
                        m_instance.Invoke(m_instance.m_delegateClose);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The instance is cleared even when no window existed, so updates are skipped until
            // the next Start.
            m_instance = null;
            TerminatedByUser = false;
        }

        /// <summary>
        /// Установка значений бегунка
        /// </summary>
        /// <param name="maximum"></param>
        public static void ProgressInit(int maximum)
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    // Invoke takes the delegate's single argument as a one-element object array.
                    object[] values = new object[1];
                    values[0] = maximum;

                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateProgressInit, values);
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            // The maximum is recorded even without a window, so the next Start shows a bar with it
            // instead of a marquee.
            m_ProgressMargue = false;
            m_ProgressMaximum = maximum;
        }

        public static void ProgressNext()
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateProgressNext);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void ProgressMargue()
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateProgressMargue);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Later Start calls will use a marquee again.
            m_ProgressMargue = true;
        }

        /// <summary>
        /// Установка статуса
        /// </summary>
        /// <param name="text"></param>
        public static void ProgressStatus(string text)
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    object[] values = new object[1];
                    values[0] = text;
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateProgressStatus, values);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Установка статуса
        /// </summary>
        /// <param name="mlCode"></param>
        /// <param name="defaultText"></param>
        public static void ProgressStatus(string mlCode, string defaultText)
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    object[] values = new object[1];
                    values[0] = defaultText;
                    // Only defaultText is passed to the form. This Invoke is not wrapped in try,
                    // unlike the other methods, so its exceptions reach the caller.
                    m_instance.Invoke(m_instance.m_delegateProgressStatus, values);
                }
            }
        }

        /// <summary>
        /// Коментарий установка сообщения
        /// </summary>
        /// <param name="text"></param>
        public static void ProgressComment(string text)
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    object[] values = new object[1];
                    values[0] = text;
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateProgressComment, values);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Отобразить кнопку прерывания процесса
        /// </summary>
        public static void ShowCancelButton()
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateShowCancelButton);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Скрыть кнопку прерывания процесса
        /// </summary>
        public static void HideCancelButton()
        {
            if (m_instance != null)
            {
                if (m_instance.IsHandleCreated)
                {
                    try
                    {
                        m_instance.Invoke(m_instance.m_delegateHideCancelButton);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
