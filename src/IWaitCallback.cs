/*
 * Declares the progress and abort interface that worker threads drive, plus the exception they
 * throw to unwind once IsAborting turns true.
 */
namespace pridaLia.iTOrganize
{
	using System;

	/// <summary>
	/// Callback for Wait-dialog
	/// </summary>
	public interface IWaitCallback
	{
		void Begin(int minimum, int maximum);
		void Begin();
		void SetRange(int minimum, int maximum);
		void SetText(string text);
		void StepTo(int val);
		void Increment(int val);
		bool IsAborting { get; }
		void End();
	}

	public class UserStoppedThreadException : Exception
	{
		public UserStoppedThreadException() : base()
		{
		}
	}
}
