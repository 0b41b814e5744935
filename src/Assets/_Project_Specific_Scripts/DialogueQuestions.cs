/*
 * Manages six question buttons, Question0 to Question5, and reports a click as an index through
 * OnQuestionSelected. Start must run first, because it builds the Buttons array that SetQuestions
 * and ButtonClicked use.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogueQuestions : ScreenObject
{
    public delegate void QuestionSelected(int index);
    /// <summary>
    /// Receives a zero-based index that matches the position in the list given to SetQuestions.
    /// </summary>
    public QuestionSelected OnQuestionSelected;
    
    private ScreenButton[] Buttons;
	
	/// <summary>
	/// Becomes true at the end of Start, once Buttons is filled.
	/// </summary>
	public bool Initialized = false;
    
    protected int buttonCount = 6;
    
    public void SetQuestions(List<string> questions)
    {
        // An empty list disables the whole panel and leaves the buttons as they were.
        if (questions.Count == 0)
        {
            IsEnabled = false;
            return;
        }
        
        // For example, two questions enable Question0 and Question1 and disable the other four;
        // questions beyond six are ignored.
        for (int i = 0; i < buttonCount; ++i)
        {
            ScreenButton button = Buttons[i];
            
            if (i < questions.Count)
            {
                button.IsEnabled = true;
                button.Text = questions[i];
            }
            else
            {
                button.IsEnabled = false;
            }
        }
    }
    
    private void ButtonClicked(ScreenButton button)
    {
        for (int i = 0; i < buttonCount; ++i)
        {
            // The clicked button is identified by reference.
            if (button == Buttons[i])
            {
                if (OnQuestionSelected != null)
                    OnQuestionSelected(i);
                
                break;
            }
        }
    }
    
    protected override void Start ()
    {
        base.Start();
        Buttons = new ScreenButton[buttonCount];
        
        for (int i = 0; i < buttonCount; ++i)
        {
            Buttons[i] = GetSubobject("Question" + i, false) as ScreenButton;
            // Routes every button's click to ButtonClicked.
            Buttons[i].UserClick = ButtonClicked;
        }

		Initialized = true;
    }
}
