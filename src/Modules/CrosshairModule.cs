/*
 * Draws an aiming mark at screen centre with IMGUI, plus a settings window that edits its size,
 * colour and shape. DrawCrosshair and DrawCrosshairSettingsWindow share the three private fields,
 * so a change made in the window shows on the next GUI pass; both must be called from OnGUI code.
 * DrawLine is used only for the square outline. The OnMainUI pair saves and restores whether the
 * settings window was open.
 */
using UnityEngine;

namespace SRHM.Modules
{
    public class CrosshairModule
    {
        /// <summary>
        /// Index picked in the settings grid. It matches the switch cases in DrawCrosshair, and any
        /// other value draws nothing.
        /// </summary>
        private int _crosshairType = 0; // 0: Dot, 1: Plus, 2: X, 3: Square
        /// <summary>
        /// Base size in pixels, kept between 1 and 10 by the slider; every shape scales from it.
        /// </summary>
        private float _crosshairSize = 2f;
        private Color _crosshairColor = Color.white;

        public bool ShowCrosshair { get; set; } = false;
        public bool ShowCrosshairSettingsWindow { get; set; } = false;
        public bool CrosshairSettingsWindowWasOpen { get; set; } = false;
        public Rect CrosshairSettingsWindowRect = new Rect(320f, 10f, 250f, 282f);

        /// <summary>
        /// Uses integer halves of the screen size, so odd widths round down: a width of 1921 puts
        /// the centre at 960.
        /// </summary>
        public void DrawCrosshair()
        {
            float centerX = Screen.width / 2;
            float centerY = Screen.height / 2;

            // GUI.color tints every draw call that follows, so it is reset to white at the end.
            GUI.color = _crosshairColor;

            switch (_crosshairType)
            {
                // Size 2 gives a 2×2 square starting at (centerX-1, centerY-1).
                case 0:
                    GUI.DrawTexture(
                        new Rect(
                            centerX - _crosshairSize / 2,
                            centerY - _crosshairSize / 2,
                            _crosshairSize,
                            _crosshairSize
                        ),
                        Texture2D.whiteTexture
                    );
                    break;

                // Two bars 4×size long and size thick cross at the centre; size 2 gives bars of
                // 8×2 and 2×8.
                case 1:
                    GUI.DrawTexture(
                        new Rect(
                            centerX - _crosshairSize * 2,
                            centerY - _crosshairSize / 2,
                            _crosshairSize * 4,
                            _crosshairSize
                        ),
                        Texture2D.whiteTexture
                    );
                    GUI.DrawTexture(
                        new Rect(
                            centerX - _crosshairSize / 2,
                            centerY - _crosshairSize * 2,
                            _crosshairSize,
                            _crosshairSize * 4
                        ),
                        Texture2D.whiteTexture
                    );
                    break;

                // Each arm is 2×size long and size/2 thick; size 2 gives 4×1 bars.
                case 2:
                    float xSize = _crosshairSize * 2;
                    float xThickness = _crosshairSize / 2;

                    // RotateAroundPivot multiplies into GUI.matrix, which persists for all later
                    // drawing in this pass, so the +45, -45, -45, +45 steps must add up to zero.
                    GUIUtility.RotateAroundPivot(45f, new Vector2(centerX, centerY));
                    GUI.DrawTexture(
                        new Rect(
                            centerX - xSize / 2,
                            centerY - xThickness / 2,
                            xSize,
                            xThickness
                        ),
                        Texture2D.whiteTexture
                    );

                    GUIUtility.RotateAroundPivot(-45f, new Vector2(centerX, centerY));
                    GUIUtility.RotateAroundPivot(-45f, new Vector2(centerX, centerY));
                    GUI.DrawTexture(
                        new Rect(
                            centerX - xSize / 2,
                            centerY - xThickness / 2,
                            xSize,
                            xThickness
                        ),
                        Texture2D.whiteTexture
                    );

                    GUIUtility.RotateAroundPivot(45f, new Vector2(centerX, centerY));

                    break;

                // An outline 1.5×size on a side, drawn with 1-pixel lines; size 4 gives a 6×6
                // outline.
                case 3:
                    Rect squareRect = new Rect(
                        centerX - _crosshairSize * 1.5f / 2,
                        centerY - _crosshairSize * 1.5f / 2,
                        _crosshairSize * 1.5f,
                        _crosshairSize * 1.5f
                    );
                    DrawLine(
                        new Vector2(squareRect.x, squareRect.y),
                        new Vector2(squareRect.xMax, squareRect.y),
                        1f
                    );
                    DrawLine(
                        new Vector2(squareRect.x, squareRect.yMax),
                        new Vector2(squareRect.xMax, squareRect.yMax),
                        1f
                    );
                    DrawLine(
                        new Vector2(squareRect.x, squareRect.y),
                        new Vector2(squareRect.x, squareRect.yMax),
                        1f
                    );
                    DrawLine(
                        new Vector2(squareRect.xMax, squareRect.y),
                        new Vector2(squareRect.xMax, squareRect.yMax),
                        1f
                    );
                    break;
            }
            GUI.color = Color.white;
        }

        /// <summary>
        /// Turns GUI.matrix about start to the line's angle, then draws a flat rect of length len,
        /// offset by half the width so it sits centred on the line. Screen y grows downward, so a
        /// line from (0,0) to (0,10) gets an angle of 90. The saved matrix is restored so the
        /// rotation does not carry over to later drawing.
        /// </summary>
        private void DrawLine(Vector2 start, Vector2 end, float width)
        {
            Vector2 delta = end - start;
            float len = delta.magnitude;
            // Lines shorter than 0.01 are skipped, since their angle would mean nothing.
            if (len < 0.01f)
                return;

            float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
            Matrix4x4 matrix = GUI.matrix;
            GUIUtility.RotateAroundPivot(angle, start);
            GUI.DrawTexture(
                new Rect(start.x, start.y - width / 2, len, width),
                Texture2D.whiteTexture
            );
            GUI.matrix = matrix;
        }

        public void DrawCrosshairSettingsWindow(int windowID)
        {
            GUILayout.BeginVertical();

            GUILayout.Label("Crosshair Size:");
            // The sliders write the fields directly, so the crosshair follows every drag. Alpha is
            // never changed and stays at white's 1.
            _crosshairSize = GUILayout.HorizontalSlider(_crosshairSize, 1f, 10f);
            GUILayout.Label($"Size: {_crosshairSize:F1}");

            GUILayout.Space(10);
            GUILayout.Label("Crosshair Color:");
            _crosshairColor.r = GUILayout.HorizontalSlider(_crosshairColor.r, 0f, 1f);
            _crosshairColor.g = GUILayout.HorizontalSlider(_crosshairColor.g, 0f, 1f);
            _crosshairColor.b = GUILayout.HorizontalSlider(_crosshairColor.b, 0f, 1f);
            GUILayout.Label(
                $"R: {_crosshairColor.r:F2} G: {_crosshairColor.g:F2} B: {_crosshairColor.b:F2}"
            );

            GUILayout.Space(10);

            GUILayout.Label("Crosshair Type:");
            string[] crosshairTypes = { "Dot", "Plus", "X", "Square" };
            // Shows the types as buttons in two columns; the returned index replaces
            // _crosshairType.
            _crosshairType = GUILayout.SelectionGrid(_crosshairType, crosshairTypes, 2);

            GUILayout.EndVertical();

            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Call this before OnMainUIOpening so that the restored state is current.
        /// </summary>
        public void OnMainUIClosing()
        {
            CrosshairSettingsWindowWasOpen = ShowCrosshairSettingsWindow;
            ShowCrosshairSettingsWindow = false;
        }

        public void OnMainUIOpening()
        {
            ShowCrosshairSettingsWindow = CrosshairSettingsWindowWasOpen;
        }
    }
}
