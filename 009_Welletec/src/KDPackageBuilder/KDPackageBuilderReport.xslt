<?xml version="1.0" encoding="utf-8"?>
<!-- Report stylesheet of the package builder: turns the build log (KDPackageBuilderLog) into an HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/KDPackageBuilderLog">
    <html>
      <head>
        <title>KDPackageBuilder report</title>
        <style>
          body { font-family: sans-serif; font-size: 10pt; }
          table { border-collapse: collapse; }
          td, th { border: 1px solid #999; padding: 2px 6px; text-align: left; vertical-align: top; }
          .failed { color: #b00; }
        </style>
      </head>
      <body>
        <h1>KDPackageBuilder report</h1>
        <xsl:apply-templates select="BraverioRPCServer_version_of_used_ksInvisible"/>
        <xsl:apply-templates select="KDPackageBuilder_complete_normally | KDPackageBuilder_complete_abnormally | BraverioRpcServer_complete_abnormally"/>

        <h2>Files in the package</h2>
        <table>
          <tr><th>#</th><th>Source</th><th>File in the package</th></tr>
          <xsl:for-each select="KDPackageBuilder_KDoc_processing_complete | KDPackageBuilder_NotKDocFile_processing_complete">
            <tr>
              <td><xsl:value-of select="position()"/></td>
              <td><xsl:value-of select="str_SourceKDocPathname | str_SourceFilePathname"/></td>
              <td><xsl:value-of select="str_PackageKDocPathname | str_PackageFilePathname"/></td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Build log</h2>
        <table>
          <tr><th>Message</th><th>Values</th></tr>
          <xsl:for-each select="*">
            <tr>
              <td><xsl:value-of select="local-name()"/></td>
              <td>
                <xsl:for-each select="*">
                  <div><xsl:value-of select="local-name()"/>: <xsl:for-each select="text() | item"><xsl:if test="position() &gt; 1">; </xsl:if><xsl:value-of select="."/></xsl:for-each></div>
                </xsl:for-each>
              </td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="BraverioRPCServer_version_of_used_ksInvisible">
    <p>Server version: <xsl:value-of select="str_ksInvisible_version_info"/></p>
  </xsl:template>

  <xsl:template match="KDPackageBuilder_complete_normally">
    <p>The package was built in <xsl:value-of select="uint_Elapsed_time_hours"/> h <xsl:value-of select="uint_Elapsed_time_minutes"/> min <xsl:value-of select="uint_Elapsed_time_seconds"/> s.</p>
    <p>Files in the package: <xsl:value-of select="uint_Number_of_files_in_package"/>; problem files: <xsl:value-of select="uint_Number_of_problem_files"/>.</p>
  </xsl:template>

  <xsl:template match="KDPackageBuilder_complete_abnormally | BraverioRpcServer_complete_abnormally">
    <p class="failed">The build failed: <xsl:value-of select="str_What"/></p>
  </xsl:template>
</xsl:stylesheet>
