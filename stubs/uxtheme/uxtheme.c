/* Stand-in for Windows' uxtheme.dll (the visual-styles API), which Linux does not have: the only
   function the snap-in calls, GetCurrentThemeName, reports that no visual style is active. */
#include <stddef.h>

int GetCurrentThemeName(char *themeFileName, int maxNameChars, char *colorBuff, int maxColorChars, char *sizeBuff, int maxSizeChars)
{
    if (themeFileName != NULL && maxNameChars > 0) themeFileName[0] = 0;
    if (colorBuff != NULL && maxColorChars > 0) colorBuff[0] = 0;
    if (sizeBuff != NULL && maxSizeChars > 0) sizeBuff[0] = 0;
    return 0x80070490; /* E_PROP_ID_UNSUPPORTED: no theme */
}
