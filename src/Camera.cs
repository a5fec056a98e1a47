/*
 * Builds a 2D view matrix that shifts world coordinates so the camera position lands at the centre
 * of the client area, and rebuilds it each time Pos is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class Camera
{
	
	public Matrix viewMatrix;
	
	private Vector2 m_position;
	private Vector2 m_halfViewSize;
	
	public Camera(Rectangle clientRect)
	{
		m_halfViewSize = new Vector2(clientRect.Width * 0.5f, clientRect.Height * 0.5f);	   
		
		UpdateViewMatrix();
	}
	
	public Vector2 Pos
	{
		get { return m_position; }
		set
		{
			m_position = value;
			
			UpdateViewMatrix();
		}
	}
	
	
	private void UpdateViewMatrix()
	{
		// With an 800x600 client and Pos (100, 50), the translation is (300, 250), so (100, 50) is
		// drawn at (400, 300).
		viewMatrix = Matrix.CreateTranslation(m_halfViewSize.X - m_position.X, m_halfViewSize.Y - m_position.Y, 0.0f);
	}
}
